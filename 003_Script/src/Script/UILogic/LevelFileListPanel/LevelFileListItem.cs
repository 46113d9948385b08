/*
 * Drives one row of the local level list: with no level name it shows only its create button,
 * otherwise it shows the play, edit, delete, rename, copy and upload controls. Clicks either call
 * LevelManager directly (play, edit) or go to the owner through the delegate fields (delete, copy,
 * upload). SetData fills the name, date, thumbnail, reward and respawn markers and remote id from
 * a LevelInfo. The upload button's label, sprite and interactability come from the level's edit
 * data and remote id. They are refreshed whenever LevelManager reports an upload success; the item
 * subscribes in Awake and unsubscribes in OnDestroy.
 */
using System;
using Newtonsoft.Json;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Module.Resource;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;
using UgcCore.EventCore;
using LevelLoader = Script.Manager.Level.LevelLoader;
using LevelPlayTrick = Script.Manager.Level.LevelPlayTrick;
namespace Script.UILogic.LevelFileListPanel
{
    public class LevelFileListItem : MonoBehaviour
    {
        public Button createLevelBtn;
        public Button uploadBtn;
        public Button playBtn;
        public Button deleteBtn;
        public Button editBtn;
        public Text DateTxT;
        public Text LevelNameTxt;
        public Image levelIcon;
        public Action<LevelFileListItem> DeleteHistoryFileAction;
        public Action<LevelFileListItem> ClickFileListItemEvent;
        public Action<LevelInfo> CopyLevelEvent;
        public Button renameBtn;
        /// <summary>
        /// Owner callback that receives the level id and whether its edit data allows upload.
        /// </summary>
        private LevelInfo _levelInfo;
        public event Action<string, bool> UploadEvent;

        public Image[] rewardImages;

        public Text remoteIdText;

        public Button copyLevelBtn;

        public Text UploadBtnText;

        /// <summary>
        /// Captured from the upload button in Awake, so that UpdateBtnText can restore it after the
        /// gray sprite was used.
        /// </summary>
        private Sprite blueSprite;

        public Sprite graySprite;

        /// <summary>
        /// One marker per revive checkpoint, shown in order by SetRespawn.
        /// </summary>
        public GameObject[] respawns;

        /// <summary>
        /// Id of the displayed level; it stays empty until SetData, and upload events are ignored
        /// until then.
        /// </summary>
        private string _id;

        /// <summary>
        /// Clears the owner callbacks and leaves LevelManager's event so the singleton keeps no
        /// reference to a destroyed item.
        /// </summary>
        private void OnDestroy()
        {
            DeleteHistoryFileAction = null;
            ClickFileListItemEvent = null;
            UploadEvent = null;
            LevelManager.GetInstance().LevelUploadSuccessEvent -= OnLevelUploadSuc;

        }

        private void Awake()
        {
            // Starts in create-button mode; SetData switches to level controls once a name is set.
            EnableButton(false);
            createLevelBtn.onClick.AddListener(OnCreateLevel);
            uploadBtn.onClick.AddListener(OnUploadLevel);
            playBtn.onClick.AddListener(OnPlay);
            editBtn.onClick.AddListener(OnEdit);
            deleteBtn.onClick.AddListener(OnDel);
            renameBtn.onClick.AddListener(Rename);



            if (copyLevelBtn)
            {
                copyLevelBtn.onClick.AddListener(OnCopyLevel);
            }

            LevelManager.GetInstance().LevelUploadSuccessEvent += OnLevelUploadSuc;

            blueSprite = uploadBtn.image.sprite;

        }

        /// <summary>
        /// Reacts to any level's upload success by recomputing this row's own button state, not
        /// only when obj matches.
        /// </summary>
        private void OnLevelUploadSuc(string obj)
        {
            if (string.IsNullOrEmpty(_id))
            {
                return;
            }

            UpdateBtnText();

        }

        /// <summary>
        /// Resets to the default label, clickable, blue; then an uploadable level gets a different
        /// label when it has no remote id, or is locked gray when it already has one.
        /// </summary>
        private void UpdateBtnText()
        {
            LevelEditData editData = LevelManager.GetInstance().GetLocalLevelHandler().GetLevelEditData(_id);
            LevelInfo info = LevelManager.GetInstance().GetLocalLevelHandler().GetLevelInfo(_id);

            UploadBtnText.text = "上传";
            uploadBtn.interactable = true;
            uploadBtn.image.sprite = blueSprite;

            if (editData != null && editData.CanBeUpload)
            {
                if (string.IsNullOrEmpty(info.RemoteId))
                {
                    UploadBtnText.text = "可上传";
                }
                else
                {
                    UploadBtnText.text = "已上传";
                    uploadBtn.interactable = false;
                    uploadBtn.image.sprite = graySprite;

                }
            }

        }

        private void OnCopyLevel()
        {
            CopyLevelEvent?.Invoke(_levelInfo);
        }

        private void OnOption()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CREATELEVEL);
            ClickFileListItemEvent?.Invoke(this);
        }

        /// <summary>
        /// Treats utcTime as milliseconds since the Unix epoch; for example, 86,400,000 gives one
        /// day after the epoch in local time.
        /// </summary>
        private DateTime convertTimeStampToDataTime(long utcTime, int startYear = 1970)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            DateTime newDate = dtStart.AddMilliseconds(utcTime);
            return newDate.ToLocalTime();
        }

        public void SetData(LevelInfo levelInfo)
        {
            _levelInfo = levelInfo;
            _id = levelInfo.Id;
            SetFileName(levelInfo.Name);

            LevelEditData data = LevelManager.GetInstance().GetLocalLevelHandler().GetLevelEditData(_levelInfo.Id);
            UpdateBtnText();
            // Shown with a 24-hour clock in local time.
            DateTxT.text = convertTimeStampToDataTime(_levelInfo.CreateTime).ToString("yyyy/MM/dd   HH:mm:ss");
            SetRewardTotal(levelInfo.SpecialRewardCount);

            // The thumbnail comes from the local level's image path and is sized to the icon's
            // rect; the default sprite from Resources covers a missing image.
            Sprite s = ResourceModule.CreateUISprite((new LevelSourceHandler(LevelLoader.LevelType.Local, levelInfo.Id)).GetImagePath("level_thumb_s"), levelIcon.rectTransform.rect);
            if (s == null)
            {
                levelIcon.sprite = Resources.Load<Sprite>("thumbs/default");
            }
            else
            {
                levelIcon.sprite = s;
            }

            // The remote id's parent row is hidden for levels that were never uploaded.
            if (string.IsNullOrEmpty(levelInfo.RemoteId))
            {
                remoteIdText.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                remoteIdText.transform.parent.gameObject.SetActive(true);
                remoteIdText.text = levelInfo.RemoteId;
            }

            SetRespawn(levelInfo.ReviveCheckPointCount);
        }

        /// <summary>
        /// Shows the first count markers and hides the rest; for example, count 2 with three
        /// markers shows two, and zero or a negative count shows none.
        /// </summary>
        private void SetRespawn(int count)
        {
            for (int i = 0; i < respawns.Length; ++i)
            {
                if (i < count)
                {
                    respawns[i].SetActive(true);
                }
                else
                {
                    respawns[i].SetActive(false);
                }
            }

        }

        private void OnCreateLevel()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CREATELEVEL);
            UIEventDispatcher.GetInstance().GetPanel<SelectLevelModePanel>().Show();
        }

        private void Rename()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            UIEventDispatcher.GetInstance().Dispatch(new CreateLevelInfoPanelEvent("rename_level", _levelInfo));
        }

        public LevelInfo GetLevelInfo()
        {
            return _levelInfo;
        }

        /// <summary>
        /// An empty name switches the row back to create mode and leaves the old name text
        /// unchanged.
        /// </summary>
        public void SetFileName(string fileName = "")
        {
            if (string.IsNullOrEmpty(fileName))
            {
                EnableButton(false);
                return;
            }
            LevelNameTxt.text = fileName;
            EnableButton(true);
        }

        /// <summary>
        /// The level controls share the play button's parent, so hiding that parent hides them
        /// together while the create button does the opposite.
        /// </summary>
        private void EnableButton(bool enable)
        {
            playBtn.transform.parent.gameObject.SetActive(enable);
            createLevelBtn.gameObject.SetActive(!enable);
        }

        /// <summary>
        /// Touches exactly three images and resets each to white, showing one per reward up to
        /// totalNum.
        /// </summary>
        public void SetRewardTotal(int totalNum)
        {
            for (int i = 0; i < 3; i++)
            {
                rewardImages[i].color = Color.white;
                if (i < totalNum)
                {
                    rewardImages[i].gameObject.SetActive(true);
                }
                else
                {
                    rewardImages[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Earned rewards are white and unearned ones gray, up to totalNum; for example, current 1
        /// and total 3 give white, gray, gray.
        /// </summary>
        public void SetReward(int currentNum, int totalNum)
        {
            for (int i = 0; i < 3; i++)
            {
                if (i < currentNum)
                {
                    rewardImages[i].gameObject.SetActive(true);
                    rewardImages[i].color = Color.white;
                }
                else if (i < totalNum)
                {
                    rewardImages[i].gameObject.SetActive(true);
                    rewardImages[i].color = Color.gray;
                }
                else
                {
                    rewardImages[i].gameObject.SetActive(false);
                }
            }
        }

        private void OnDel()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.DELETELEVEL);
            DeleteHistoryFileAction?.Invoke(this);
        }

        /// <summary>
        /// A missing edit file raises an alert with the id. An uploadable level that already has a
        /// remote id needs a confirmation first, and every other case edits at once.
        /// </summary>
        private void OnEdit()
        {
            if (_levelInfo == null)
            {
                return;
            }

            LevelEditData editData = LevelManager.GetInstance().GetLocalLevelHandler().GetLevelEditData(_levelInfo.Id);
            if (editData == null)
            {
                Alert.Show("未能找到关卡编辑信息文件：" + _levelInfo.Id, AlertShowType.OK_Cancel, null);
                return;
            }

            if (editData.CanBeUpload)
            {
                if (!string.IsNullOrEmpty(_levelInfo.RemoteId))
                {
                    Alert.ShowWithKey("edit_upload_level", AlertShowType.OK_Cancel, null, (type) =>
                    {
                        if (type == AlertCloseType.OK)
                        {
                            DoEditLevel();
                        }
                    });
                }
                else
                {
                    DoEditLevel();
                }
            }
            else
            {
                DoEditLevel();
            }
        }

        private void DoEditLevel()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            LevelManager.GetInstance().EditLevel(_levelInfo.Id);
        }
        private void OnPlay()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            LevelManager.GetInstance().PlayLevel(LevelLoader.LevelType.Local, _levelInfo.Id, new LevelPlayTrick.LevelPlayLocalTrick());
        }

        /// <summary>
        /// The uploadable flag is read fresh from the edit data at click time and passed to the
        /// owner, which decides between the prompt and the upload panel.
        /// </summary>
        private void OnUploadLevel()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            UploadEvent?.Invoke(_levelInfo.Id, LevelManager.GetInstance().GetLocalLevelHandler().GetLevelEditData(_levelInfo.Id).CanBeUpload);
        }

    }
}
