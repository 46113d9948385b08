/*
 * Shows the player's local levels as a pool of item views under Content, capped at createLevelMax.
 * Below the cap, slot 0 stays empty so it shows its create button, and levels sorted newest first
 * fill the later slots. The panel hides when a level is played, edited or created, and shows again
 * on return, on leave, on the start panel's MyLevel button, or when a local play ends. Each OnShow
 * subscribes to the producer-level callback, sends the request, and ProcessMessage unsubscribes
 * itself once the reply is handled. Copy and delete go through OK/Cancel alerts, so copyInfo and
 * currentItem hold the target between opening the alert and its callback.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Module.Account;
using Script.Module.Resource;
using Script.Module.UI;
using Script.Net;
using Newtonsoft.Json;
using Script.Config.ConfigData;
using Script.Events;
using Script.UI;
using Script.UILogic.Component;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using LevelLoader = Script.Manager.Level.LevelLoader;


namespace Script.UILogic.LevelFileListPanel
{
    public class LevelFileList : CommonPanel
    {
        /// <summary>
        /// Template for every row; it is hidden in OnInited and only cloned by AddEmptyItem.
        /// </summary>
        public LevelFileListItem ListItem;

        public Transform Content;

        /// <summary>
        /// Suffix for the names of new items; it only grows, so names stay unique even after items
        /// are destroyed.
        /// </summary>
        private int _index = 1;
        /// <summary>
        /// Cap on visible items; at this count no slot is kept free for the create button.
        /// </summary>
        private int createLevelMax = 100;


        private List<LevelFileListItem> _listItems;

        private LevelFileListItem currentItem;

        public Button closeBtn;

        private LocalLevelHandler levelHandler;

        private LevelInfo copyInfo;

        public Button ProducerLevelBtn;
        public Text ProducerLevelNum;
        public GameObject ProducerSignObj;
        public LevelUploadPrompt LevelUploadPromptPanel;

        public Image ProducerHeadIcon;

        public Button pcDownloadObj;

        /// <summary>
        /// Level reported as uploadable while the panel was away; OnShow consumes it once and
        /// clears it.
        /// </summary>
        private string _canUploadLevelId;

        /// <summary>
        /// Wires UI events, button clicks and LevelManager events once; items are not built here
        /// but on the first Refresh.
        /// </summary>
        protected override void OnInited()
        {
            base.OnInited();
            _listItems = new List<LevelFileListItem>();
            ListItem.gameObject.SetActive(false);
            _uiEventCenter.AddEventListener("level_return", OnReturn);
            _uiEventCenter.AddEventListener(StartGamePanelEvent.StartGamePanelButtonClick, OnStartGameButtonClick);
            _uiEventCenter.AddEventListener("level_leave", OnLeaveLevel);
            closeBtn.onClick.AddListener(OnClose);

            ProducerLevelBtn.onClick.AddListener(OnProducerLevel);

            LevelManager.GetInstance().LevelPlayInitedEvent += OnLevelInited;
            LevelManager.GetInstance().LevelRenameEvent += OnLevelRename;
            LevelManager.GetInstance().LevelEditInitedEvent += OnLevelEdit;
            LevelManager.GetInstance().LevelCreatedEvent += OnLevelCreated;
            LevelManager.GetInstance().LevelCanBeUploadedEvent += OnLevelCanBeUploaded;

            levelHandler = LevelManager.GetInstance().GetLocalLevelHandler();
            LevelManager.GetInstance().LevelCopyComplete += LevelCopyComplete;

            _gameManager.GetModule<AccountModule>().LogoutEvent += ClearData;

            pcDownloadObj.gameObject.SetActive(true);
            pcDownloadObj.onClick.AddListener(OnLink);
        }

        private void OnLink()
        {
            Application.OpenURL(LocalizationManager.GetTranslation("pc_download_link"));
        }

        void OnProducerLevel()
        {
            UIEventDispatcher.GetInstance().GetPanel<ProducerLevelPanel>().Show(GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount.roleData, GameManager.GetInstance().GetModule<AccountModule>().GetIndex());
        }

        /// <summary>
        /// The quit handler is only attached for local levels, and OnPlayQuit detaches it again, so
        /// each local play brings the panel back at most once.
        /// </summary>
        private void OnLevelInited()
        {
            if (LevelManager.GetInstance().CurrentLevelType == LevelLoader.LevelType.Local)
            {
                LevelManager.GetInstance().LevelPlayQuitEvent += OnPlayQuit;
            }

            Hide();
        }

        /// <summary>
        /// Compares the server's producer progress with values cached in PlayerPrefs under the
        /// account id, and shows either the exp-gain panel or the level-up panel.
        /// </summary>
        public void ProcessMessage(ProducerLevelDataCallbackMessage message)
        {
            if (message.isContractor == 1)
            {
                // A contractor account gets the icon for level -1 instead of the icon for its real
                // level.
                ResourceModule.SetProducerHeadIconByLevel(-1, ref ProducerHeadIcon);
            }
            else
            {
                ResourceModule.SetProducerHeadIconByLevel(message.level, ref ProducerHeadIcon);
            }
            ProducerLevelNum.text = "Lv  " + message.level;
            string id = GameManager.GetInstance().GetModule<AccountModule>().GetId();
            bool hasExp = PlayerPrefs.HasKey("ProducerLevelExp" + id);
            bool hasVotingNum = PlayerPrefs.HasKey("LevelVotingNum" + id);
            bool hasPlayedNum = PlayerPrefs.HasKey("PlayedNum" + id);
            bool show = PlayerPrefs.HasKey("ProducerExpUpShow" + id);
            int currProducerExp = 0;
            int getVotingNum = 0;
            int getPlayedNum = 0;
            // A missing ProducerExpUpShow key counts as 1, so the exp-gain panel is allowed by
            // default.
            int showUp = 0;
            if (show)
            {
                showUp = PlayerPrefs.GetInt("ProducerExpUpShow" + id);
            }
            else
            {
                showUp = 1;
            }

            int currLevel = message.level;

            ProducerLevelConfigData levelData = DataConfigManager.GetInstance().GetConfigData<ProducerLevelConfigData>("producerLevel_data");
            int totalExp = 0;
            // Cumulative exp is the sum of NextLevelExp for every completed level plus the exp
            // within the current level; for example, at level 3 with exp 20 and steps of 100 and
            // 150, totalExp is 270.
            for (int i = 1; i <= currLevel - 1; i++)
            {
                totalExp += levelData.GetItemDataByLevel(i).NextLevelExp;
            }
            totalExp += message.exp;
            int addExp;

            if (hasExp)
            {
                currProducerExp = PlayerPrefs.GetInt("ProducerLevelExp" + id);
            }
            else
            {
                currProducerExp = 0;
            }

            if (hasVotingNum)
            {
                getVotingNum = PlayerPrefs.GetInt("LevelVotingNum" + id);
            }
            else
            {
                getVotingNum = 0;
            }
            if (hasPlayedNum)
            {
                getPlayedNum = PlayerPrefs.GetInt("PlayedNum" + id);
            }
            else
            {
                getPlayedNum = 0;
            }
            // If 200 was cached, addExp is 70, and the new totals are stored so the same gain is
            // not shown twice.
            addExp = totalExp - currProducerExp;
            if (addExp > 0 && showUp == 1)
            {
                int addVotingNum = message.levelVotingNum - getVotingNum;
                int addPlayedNum = message.playedNum - getPlayedNum;
                PlayerPrefs.SetInt("ProducerLevelExp" + GameManager.GetInstance().GetModule<AccountModule>().GetId(), totalExp);
                PlayerPrefs.SetInt("LevelVotingNum" + GameManager.GetInstance().GetModule<AccountModule>().GetId(), message.levelVotingNum);
                PlayerPrefs.SetInt("PlayedNum" + GameManager.GetInstance().GetModule<AccountModule>().GetId(), message.playedNum);

                UIEventDispatcher.GetInstance().GetPanel<ProducerExpUpPanel>().Show(message, addExp, addVotingNum, addPlayedNum);
            }
            else
            {
                // A missing key reads as 0 and is treated as level 1. The level-up panel opens
                // only when both the stored level and the shown level differ from the server's
                // level.
                int currShowLevel = PlayerPrefs.GetInt("ProducerLevel" + GameManager.GetInstance().GetModule<AccountModule>().GetId());
                if (currShowLevel == 0)
                {
                    currShowLevel = 1;
                }
                if (currShowLevel != message.level)
                {
                    PlayerPrefs.SetInt("ProducerLevel" + GameManager.GetInstance().GetModule<AccountModule>().GetId(), message.level);
                    if (PlayerPrefs.GetInt("ProducerLevelShow" + GameManager.GetInstance().GetModule<AccountModule>().GetId()) != message.level)
                    {
                        PlayerPrefs.SetInt("ProducerLevelShow" + GameManager.GetInstance().GetModule<AccountModule>().GetId(), message.level);
                        GameManager.GetInstance().GetModule<UIModule>().GetPanelController().ShowPanel<ProducerLevelUpPanel>();
                    }
                }
            }
            // Detaches the handler that OnShow attached, so one request produces one handled
            // reply.
            GameManager.GetInstance().GetModule<AccountModule>().OnProducerLevelSuccess -= ProcessMessage;
        }

        /// <summary>
        /// Fills a row for the copied level, looked up by its new id obj. At the cap, row 0 is
        /// reused instead of adding a row.
        /// </summary>
        private void LevelCopyComplete(string oldId, string obj)
        {
            LevelFileListItem item = null;
            if (_listItems.Count == createLevelMax)
            {
                item = _listItems[0];
            }
            else
            {
                AddEmptyItem();
                // The new row is moved to the front, then row 0 is moved ahead of it, so the copy
                // sits right after the first slot in newest-first order.
                _listItems[_listItems.Count - 1].GetComponent<RectTransform>().SetAsFirstSibling();
                _listItems[0].GetComponent<RectTransform>().SetAsFirstSibling();
                item = _listItems[_listItems.Count - 1];
            }

            if (item != null)
            {
                item.SetData(levelHandler.GetLevelInfo(obj));
            }
        }

        /// <summary>
        /// Builds a free name for the copy. A trailing "(n)" token becomes "(n+1)", and any other
        /// name gets " (1)" appended; for example, "Map (2)" becomes "Map (3)" and "Map" becomes
        /// "Map (1)".
        /// </summary>
        private void OnCopy()
        {
            string newName = "";
            string[] texts = copyInfo.Name.Split(' ');
            int num = 1;
            string num1Str = texts[texts.Length - 1];
            List<LevelInfo> infoList = new List<LevelInfo>(LevelManager.GetInstance().GetAllLevelInfo().Values);
            if (num1Str.IndexOf('(') == 0 && num1Str.LastIndexOf(')') == num1Str.Length - 1)
            {
                // TryParse writes 0 to num when it fails.
                if (int.TryParse(num1Str.Substring(1, num1Str.Length - 2), out num))
                {
                    num = num + 1;
                    newName = copyInfo.Name.Substring(0, copyInfo.Name.LastIndexOf('(') + 1);
                    newName = newName + num + ")";
                }
                else
                {
                    newName = copyInfo.Name + " (1)";
                }

            }
            else
            {
                newName = copyInfo.Name + " (1)";
            }

            // num1Str now keeps the first candidate so the prefix up to its last '(' can be reused
            // for each retry.
            num1Str = newName;
            bool changed = true;
            // Rescans all names after every bump until a full pass finds no clash; for example, if
            // "Map (1)" and "Map (2)" exist, the result is "Map (3)".
            while (changed)
            {
                changed = false;
                foreach (LevelInfo info in infoList)
                {
                    if (newName == info.Name)
                    {
                        num = num + 1;
                        newName = num1Str.Substring(0, num1Str.LastIndexOf('(') + 1);
                        newName = newName + num + ")";
                        changed = true;
                    }
                }
            }


            LevelManager.GetInstance().CopyLocalLevel(copyInfo.Id, newName);
        }


        private void OnCopyLevel(LevelInfo levelInfo)
        {
            // Full means the list is at the cap and row 0 already holds a level; only a debug log
            // is written then.
            if (_listItems.Count == createLevelMax && _listItems[0].GetLevelInfo() != null)
            {
                Debug.Log("已达到最大关卡限制，请删除一些关卡后再复制");
                return;
            }

            copyInfo = levelInfo;

            Alert.ShowWithKey("level_copy_tile", AlertShowType.OK_Cancel, null, OnCopyAlert);
        }

        private void OnCopyAlert(AlertCloseType obj)
        {
            if (obj == AlertCloseType.OK)
            {
                OnCopy();
            }
        }

        private void OnPlayQuit()
        {
            LevelManager.GetInstance().LevelPlayQuitEvent -= OnPlayQuit;
            Show();
        }

        private void OnPlayInited()
        {
            Hide();
        }

        /// <summary>
        /// Only levels whose edit data exists are remembered for the upload prompt.
        /// </summary>
        private void OnLevelCanBeUploaded(string obj)
        {
            if (levelHandler.GetLevelEditData(obj) != null)
            {
                _canUploadLevelId = obj;
            }
        }

        /// <summary>
        /// Opens the upload panel for the remembered level once, then forgets it so later shows
        /// don't reopen it.
        /// </summary>
        private void OnPromptCanBeUploaded()
        {
            if (string.IsNullOrEmpty(_canUploadLevelId))
            {
                return;
            }


            _uiEventCenter.DispatchEvent(new UploadLevelPanelEvent(UploadLevelPanelEvent.OpenUploadLevelPanel, _canUploadLevelId));
            _canUploadLevelId = null;
        }

        private void OnLevelRename()
        {
            Refresh();
        }

        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
            _uiEventCenter.DispatchEvent(new LevelListPanelEvent("close_level_list_panel"));
            Hide();
        }

        protected override void OnKeyClose()
        {
            OnClose();
        }

        private void OnLeaveLevel(CoreEvent obj)
        {
            Show();
        }

        private void OnLevelEdit()
        {
            Hide();
        }

        private void OnLevelCreated(LevelCreateType levelCreateType)
        {
            Hide();
        }

        private void OnReturn(CoreEvent obj)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
            Show();
        }

        private void OnStartGameButtonClick(CoreEvent e)
        {
            StartGamePanelEvent evt = e as StartGamePanelEvent;
            if (evt != null && evt.ClickedButton == StartGamePanelButton.MyLevel)
            {
                Show();
            }
        }

        /// <summary>
        /// Subscribes before sending the request so the reply cannot arrive before ProcessMessage
        /// is attached.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();

            GameManager.GetInstance().GetModule<AccountModule>().OnProducerLevelSuccess += ProcessMessage;
            ProducerLevelMessage msg = new ProducerLevelMessage() { accId = GameManager.GetInstance().GetModule<AccountModule>().GetIndex() };
            NetManager.GetInstance().SendCmdRequest(msg);
            OnPromptCanBeUploaded();
            Refresh();

            int isContractor = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount.roleData.isContractor;
            ProducerSignObj.SetActive(isContractor != 0);
        }


        /// <summary>
        /// Builds the initial rows: one per saved level file up to the cap, plus one free slot when
        /// below it. For example, 5 files give 6 rows, 100 or more give 100, and a null list gives
        /// 1.
        /// </summary>
        private void CreatFileItem()
        {
            List<string> strs = LevelManager.GetInstance().GetLevelFileList();
            int num = 1;
            if (strs != null)
            {
                num = Math.Min(strs.Count, createLevelMax);
                if (num >= createLevelMax)
                {
                    num = createLevelMax;
                }
                else
                {
                    num++;
                }
            }
            for (int i = 0; i < num; i++)
            {
                AddEmptyItem();
            }
        }

        /// <summary>
        /// Listeners use assignment for delete and copy but += for upload; each clone is new, so
        /// each gets one upload handler.
        /// </summary>
        private void AddEmptyItem()
        {
            LevelFileListItem item = Instantiate(ListItem);
            item.gameObject.SetActive(true);
            item.transform.SetParent(Content);
            item.transform.localScale = Vector3.one;
            item.name = "file_item" + _index++;
            item.DeleteHistoryFileAction = ShowDeletePanel;
            item.CopyLevelEvent = OnCopyLevel;
            item.UploadEvent += OnUploadLevel;
            _listItems.Add(item);
        }

        private void OnUploadLevel(string obj, bool canBeUpload)
        {
            if (!canBeUpload)
            {
                LevelUploadPromptPanel.Show(obj);
                return;
            }


            _uiEventCenter.DispatchEvent(new UploadLevelPanelEvent(UploadLevelPanelEvent.OpenUploadLevelPanel, obj));
        }


        /// <summary>
        /// Runs on logout. The Unity null check skips items already destroyed, and the emptied list
        /// makes the next Refresh rebuild the rows.
        /// </summary>
        private void ClearData()
        {
            foreach (var item in _listItems)
            {
                if (item)
                {
                    Destroy(item.gameObject);
                }
            }
            _listItems.Clear();
        }

        /// <summary>
        /// Rebuilds row contents from LevelManager's current level set; row 0 is not set below the
        /// cap and keeps showing its create button.
        /// </summary>
        public void Refresh()
        {
            if (_listItems.Count == 0)
            {
                CreatFileItem();
            }

            Dictionary<string, LevelInfo> levelInfos = LevelManager.GetInstance().GetAllLevelInfo();
            List<LevelInfo> infoList = new List<LevelInfo>(levelInfos.Values);
            // Newest first, by descending CreateTime.
            infoList.Sort((LevelInfo a, LevelInfo b) => b.CreateTime.CompareTo(a.CreateTime));
            // Grows until there is one row per level plus the free slot, stopping at the cap; for
            // example, 7 levels and 6 rows add 2 rows to make 8.
            while (levelInfos.Count > _listItems.Count - 1 && levelInfos.Count < createLevelMax)
            {
                AddEmptyItem();
            }

            int index = 0;
            // At the cap there is no create item, so the levels start at slot 0.
            int first = levelInfos.Count < createLevelMax ? 1 : 0;
            foreach (var info in infoList)
            {
                // The bounds check skips levels that have no row, which can happen at the cap or
                // when rows exceed levels.
                if ((index < levelInfos.Count) && index + first < _listItems.Count)
                {
                    // Levels go into slots starting at first, leaving slot 0 for the create item
                    // below the cap. Each is moved to the last sibling so screen order matches the
                    // sort.
                    _listItems[index + first].SetData(info);
                    _listItems[index + first].GetComponent<RectTransform>().SetAsLastSibling();
                }
                index++;
            }
        }

        /// <summary>
        /// Remembers the row because the alert's callback receives only the close type.
        /// </summary>
        private void ShowDeletePanel(LevelFileListItem item)
        {
            currentItem = item;
            Alert.ShowWithKey("alert_confirm_delete_level", AlertShowType.OK_Cancel, null, DeleteItem);
        }

        private void DeleteItem(AlertCloseType closeType)
        {
            if (closeType == AlertCloseType.OK)
            {
                OnDeleteFile(currentItem);
            }
        }

        /// <summary>
        /// Deletes the level data first, then detaches the row from Content before DestroyImmediate
        /// so the layout drops it at once and the list no longer refers to it.
        /// </summary>
        private void OnDeleteFile(LevelFileListItem item)
        {
            LevelManager.GetInstance().DeleteLocalLevel(item.GetLevelInfo().Id);

            item.transform.SetParent(null);
            _listItems.Remove(item);
            DestroyImmediate(item.gameObject);
        }
    }
}
