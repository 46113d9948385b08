/*
 * Runs the remote level browser panel: a fixed toggle-to-panel binding picks which of six
 * sub-panels is shown, and the four scrolling lists relay their loading and refresh indicator
 * requests to two shared objects. Play requests either ask for a download or send a server play
 * request and then start the level from its callback. `_currentItem`, `_playedLevelInfo` and
 * `isDailyLevel` are set by `PlayRemoteLevel` or `OnDownloadComplete` before `PlayRemote`'s
 * callback and the later reward checks read them. After a non-daily play starts, quit and pass
 * handlers are subscribed; they refresh the played item, unsubscribe themselves and report newly
 * earned reward counts to the server.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using Script.Config;
using Script.Events;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Manager.Storage;
using Script.Module.GameReward;
using Script.Module.Resource;
using Script.Net;
using Script.UI;
using Script.UI.RemoteLevel;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ConfigData = Script.Config.ConfigData;
using LevelLoader = Script.Manager.Level.LevelLoader;
using LevelPlayTrick = Script.Manager.Level.LevelPlayTrick;

namespace Script.UILogic.RemoteLevel
{
    public class RemoteLevelList : CommonPanel
    {
        public Button ReturnBtn;
        /// <summary>
        /// Indexed 0 to 5 by `InitToggle`, so it needs at least six entries, in the order push,
        /// recommend, focus, latest, mine, search.
        /// </summary>
        public Toggle[] toggles;

        public PushList PushListPanel;
        public RecommList RecommListPanel;
        public FocusList FocusListPanel;
        public LatedList LatedListPanel;
        public MinePanel MinePanel;
        public SearchRemoteLevel SearchPanel;

        /// <summary>
        /// Local info of the level being played; the reward checks read its reward counts and
        /// `RemoteId` after the level is passed or quit.
        /// </summary>
        private LevelInfo _playedLevelInfo;
        Dictionary<Toggle, Transform> togglesObj;
        /// <summary>
        /// Item of the latest play request; a new request arriving before the server callback
        /// returns changes which item the callback and the reward checks use.
        /// </summary>
        private IRemoteLevelListItem _currentItem;

        public GameObject loadingObj;
        public GameObject reflashObj;

        private RemoteLevelListBase lastPanel;

        /// <summary>
        /// Set just before `PlayRemoteLevel` runs; `PlayRemote`'s callback passes it to the play
        /// trick and skips the quit and pass subscriptions when it is true.
        /// </summary>
        private bool isDailyLevel = false;
        private void Awake()
        {
            // Only the push list starts visible; the other sub-panels appear when their toggle
            // turns on.
            PushListPanel.gameObject.SetActive(true);
            RecommListPanel.gameObject.SetActive(false);
            FocusListPanel.gameObject.SetActive(false);
            LatedListPanel.gameObject.SetActive(false);
            MinePanel.gameObject.SetActive(false);
            SearchPanel.gameObject.SetActive(false);
            InitToggle();
        }

        protected override void OnInited()
        {
            base.OnInited();
            ReturnBtn.onClick.AddListener(OnReturn);

            _uiEventCenter.AddEventListener(StartGamePanelEvent.StartGamePanelButtonClick,
                OnShowPanel);
            _uiEventCenter.AddEventListener(PlayRemoteLevelEvent.PlayRemoteLevel,
                OnPlayRemoteLevel);
            _uiEventCenter.AddEventListener(PlayRemoteLevelEvent.PlayDailyLevel,
                OnPlayDailyLevel);
            _uiEventCenter.AddEventListener(PlayRemoteLevelEvent.RemoteLevelDownloaded,
                OnDownloadComplete);
            _uiEventCenter.AddEventListener(DeleteRemoteLevelEvent.DeleteRemoteLevelSuccess,
                OnDeleteRemoteLevel);
            _uiEventCenter.AddEventListener(
                DeleteRemoteLevelEvent.DeleteLocalRemoteLevelSuccess, OnDeleteLocalRemoteLevel);

            // Both creating a level and finishing play initialization hide this panel.
            LevelManager.GetInstance().LevelCreatedEvent += OnLevelCreate;
            LevelManager.GetInstance().LevelPlayInitedEvent += OnLevelLoaded;

            // Only these four lists drive the shared indicators; `MinePanel` and `SearchPanel` are
            // not wired to them.
            PushListPanel.reflash += SetReflash;
            PushListPanel.loading += SetLoading;

            RecommListPanel.reflash += SetReflash;
            RecommListPanel.loading += SetLoading;

            FocusListPanel.reflash += SetReflash;
            FocusListPanel.loading += SetLoading;

            LatedListPanel.reflash += SetReflash;
            LatedListPanel.loading += SetLoading;
        }

        void OnLevelCreate(LevelCreateType obj)
        {
            Hide();
        }
        private void InitToggle()
        {
            ////写死绑定
            toggles[0].onValueChanged.AddListener(PushListPanel.OnPush);
            toggles[1].onValueChanged.AddListener(RecommListPanel.OnActive);
            toggles[2].onValueChanged.AddListener(FocusListPanel.OnActive);
            toggles[3].onValueChanged.AddListener(LatedListPanel.OnActive);
            toggles[4].onValueChanged.AddListener(MinePanel.OnMine);
            toggles[5].onValueChanged.AddListener(SearchPanel.OnActive);
        }

        void OnShowPanel(CoreEvent obj)
        {
            // Only the `LevelLib` button opens the panel, and it turns on the recommend toggle,
            // whose listener activates `RecommListPanel`.
            if ((obj as StartGamePanelEvent).ClickedButton == StartGamePanelButton.LevelLib)
            {
                Show();
                toggles[1].isOn = true;
            }
        }

        private void OnReturn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.RETURN);
            // Runs before the branch, so the push list is destroyed whether the press closes only
            // the delete panel or the whole list.
            PushListPanel.Destroy();
            //如果删除面板存在，点击就关闭删除面板
            if (UIEventDispatcher.GetInstance().GetPanel<DeleteRemoteLevelPanel>().GetAtive())
            {
                UIEventDispatcher.GetInstance().GetPanel<DeleteRemoteLevelPanel>().Hide();
            }
            else
            {
                // The close event is dispatched before the panel hides.
                _uiEventCenter.DispatchEvent(new RemoteLevelListPanelEvent("close_remote_level_list_panel"));
                Hide();
            }
        }

        private void OnPlayDailyLevel(CoreEvent obj)
        {
            isDailyLevel = true;
            PlayRemoteLevel(obj);
        }

        private void OnPlayRemoteLevel(CoreEvent obj)
        {
            isDailyLevel = false;
            PlayRemoteLevel(obj);
        }

        /// <summary>
        /// Chooses among three outcomes. Files present and audio available starts play. Files
        /// present but audio neither cached nor stored requests a music download. A missing
        /// directory or null level info requests a full level download.
        /// </summary>
        private void PlayRemoteLevel(CoreEvent obj)
        {
            PlayRemoteLevelEvent playRemoteLevelEvent = (PlayRemoteLevelEvent)obj;
            _currentItem = playRemoteLevelEvent.RemoteLevelItem;
            var remoteLevelInfo = _currentItem.GetRemoteLevelInfo();
            var handler = LevelManager.GetInstance().GetHandler<RemoteLevelHandler>(LevelLoader.LevelType.Remote);

            var realId = remoteLevelInfo.id.ToString();
            if (handler.IsLevelDirectoryExist(realId))
            {
                // Reward counts from the remote info replace the stored ones, so `CheckReward` and
                // `CheckSpecialReward` compare against the server values.
                var common = playRemoteLevelEvent.RemoteLevelItem.GetRemoteLevelInfo().GetCommonData();
                _playedLevelInfo = handler.GetLevelInfo(realId);

                if (_playedLevelInfo != null)
                {
                    // `PlayRemote` parses this string as the id of its play request.
                    _playedLevelInfo.RemoteId = realId;
                    if (common != null)
                    {
                        _playedLevelInfo.RewardCount = common.RewardCount;
                        _playedLevelInfo.SpecialRewardCount = common.SpecialRewardCount;
                    }
                    if (!ResourceModule.IsAudioInCache(_playedLevelInfo.AudioSavedInfoData.Name)
                        && !LocalStorageManager.GetInstance()
                            .IsAudioExist(_playedLevelInfo.AudioSavedInfoData.GetMd5FullName()))
                    {
                        _uiEventCenter.DispatchEvent(new DownLoadRemoteLevelEvent(
                            DownLoadRemoteLevelEvent.DownloadRemoteMusic, playRemoteLevelEvent.RemoteLevelItem));
                        return;
                    }

                    PlayRemote(_playedLevelInfo);
                    return;
                }
            }

            _uiEventCenter.DispatchEvent(new DownLoadRemoteLevelEvent(DownLoadRemoteLevelEvent.DownloadRemoteLevel,
                playRemoteLevelEvent.RemoteLevelItem));
        }

        /// <summary>
        /// On download completion it returns silently if the directory still does not exist. Unlike
        /// `PlayRemoteLevel`, it neither copies reward counts nor checks audio, and `isDailyLevel`
        /// keeps the value from the last play request.
        /// </summary>
        private void OnDownloadComplete(CoreEvent eve)
        {
            PlayRemoteLevelEvent playRemoteLevelEvent = (PlayRemoteLevelEvent)eve;
            _currentItem = playRemoteLevelEvent.RemoteLevelItem;
            var remoteLevelInfo = _currentItem.GetRemoteLevelInfo();
            var handler = LevelManager.GetInstance().GetHandler<RemoteLevelHandler>(LevelLoader.LevelType.Remote);

            string realId = remoteLevelInfo.id.ToString();
            if (!handler.IsLevelDirectoryExist(realId))
            {
                return;
            }

            _playedLevelInfo = handler.GetLevelInfo(realId);
            PlayRemote(_playedLevelInfo);
        }

        private void PlayRemote(LevelInfo info)
        {
            // `int.Parse` throws unless `RemoteId` is a decimal integer string such as the text
            // form of the remote id.
            LevelPlayRequest levelPlayRequest = new LevelPlayRequest(int.Parse(info.RemoteId));
            levelPlayRequest.Send((result, errorCode) =>
            {
                if (!result)
                {
                    // A failure with error code 0 returns without any alert; other codes show the
                    // message key looked up for that code, with `system_exception` passed to the
                    // lookup.
                    if (errorCode != 0)
                    {
                        Alert.ShowWithKey(NetError.GetErrorMessageKey(errorCode, "system_exception"),
                            AlertShowType.Return, alertStyle: AlertStyle.Default);
                    }
                    return;
                }
                ////只在第一次进推送关卡的时候，作为游玩次数计入
                if (_currentItem.GetRemoteLevelInfo().userSchedule <= 0)
                {
                    // For example, `gameNum` 5 becomes 6 only when `userSchedule` is 0 or less.
                    _currentItem.GetRemoteLevelInfo().gameNum++;
                }
                LevelManager.GetInstance().PlayLevel(LevelLoader.LevelType.Remote, info.RemoteId,
                    new LevelPlayTrick.LevelPlayRemoteTrick(_currentItem.GetRemoteLevelInfo(), isDailyLevel));
                if (!isDailyLevel)
                {
                    // Added on every successful non-daily play; `OnLevelPass` removes itself, and
                    // `OnQuitLevel` removes both.
                    LevelManager.GetInstance().LevelPlayQuitEvent += OnQuitLevel;
                    LevelManager.GetInstance().LevelPassEvent += OnLevelPass;
                }
            });
            return;
        }

        private void OnDeleteRemoteLevel(CoreEvent obj)
        {
            DeleteRemoteLevelEvent deleteRemoteLevelEvent = obj as DeleteRemoteLevelEvent;
            if (deleteRemoteLevelEvent == null)
            {
                return;
            }

            MinePanel.RemoveItemById(deleteRemoteLevelEvent.RemoteLevelInfo.id.ToString());
        }

        private void OnDeleteLocalRemoteLevel(CoreEvent obj)
        {
            DeleteRemoteLevelEvent deleteRemoteLevelEvent = obj as DeleteRemoteLevelEvent;
            if (deleteRemoteLevelEvent == null)
            {
                return;
            }

            MinePanel.RemoveItemById(deleteRemoteLevelEvent.RemoteLevelInfo.id.ToString());
            LevelManager.GetInstance().GetHandler<RemoteLevelHandler>(LevelLoader.LevelType.Remote)
                .DeleteLevel(deleteRemoteLevelEvent.RemoteLevelInfo.id.ToString());
        }

        #region stateMgr
        public void SetLoading(bool isShow)
        {
            loadingObj.SetActive(isShow);
        }

        public void SetReflash(bool isShow)
        {
            reflashObj.SetActive(isShow);
        }
        #endregion

        #region LevelReward
        /// <summary>
        /// A pass refreshes the item and checks only the special reward; the ordinary reward is
        /// checked in `OnQuitLevel`.
        /// </summary>
        void OnLevelPass(LevelPassInfo obj)
        {
            _currentItem?.Refresh();
            LevelManager.GetInstance().LevelPassEvent -= OnLevelPass;
            CheckSpecialReward();
        }

        /// <summary>
        /// Skipped when the level offers no special reward or the module's count does not exceed
        /// the stored one. For example, stored 1 and module 2 stores 2, refreshes the item and
        /// sends the serialized user data with no callback.
        /// </summary>
        void CheckSpecialReward()
        {
            if (_playedLevelInfo.SpecialRewardCount == 0)
            {
                return;
            }
            var rewardCount = _gameManager.GetModule<RewardModule>().GetSpecialRewardCount();
            RemoteLevelUserData data = _currentItem.GetRemoteLevelInfo().GetUserLevelData();
            if (rewardCount <= data.GotSpecialRewardCount)
            {
                return;
            }
            data.GotSpecialRewardCount = rewardCount;
            _currentItem.GetRemoteLevelInfo().SetRemoteLevelUserData(data);
            _currentItem.Refresh();
            string postData = JsonConvert.SerializeObject(data);
            Dictionary<string, string> parm = new Dictionary<string, string>() {
                {"gameId" ,_playedLevelInfo.RemoteId.ToString() },
                {"str",postData }
            };
            NetManager.GetInstance().SendGetRequest("/game/saveGameLevelCommon", parm, null);
        }

        /// <summary>
        /// Same flow as `CheckSpecialReward`, but for ordinary rewards, using the count that
        /// excludes special rewards and the `GetRewardCount` field.
        /// </summary>
        void CheckReward()
        {
            if (_playedLevelInfo.RewardCount == 0)
            {
                return;
            }
            var rewardCount = _gameManager.GetModule<RewardModule>().GetRewardCountWithoutSpecial();
            RemoteLevelUserData data = _currentItem.GetRemoteLevelInfo().GetUserLevelData();
            if (rewardCount > data.GetRewardCount)
            {
                data.GetRewardCount = rewardCount;
                _currentItem.GetRemoteLevelInfo().SetRemoteLevelUserData(data);
                _currentItem.Refresh();
                string postData = JsonConvert.SerializeObject(data);
                Dictionary<string, string> parm = new Dictionary<string, string>() {
                    {"gameId" ,_playedLevelInfo.RemoteId.ToString() },
                    {"str",postData }
                };
                NetManager.GetInstance().SendGetRequest("/game/saveGameLevelCommon", parm, null);
            }
        }

        /// <summary>
        /// Quitting removes both subscriptions, checks ordinary rewards and shows the list again.
        /// </summary>
        void OnQuitLevel()
        {
            _currentItem?.Refresh();
            LevelManager.GetInstance().LevelPlayQuitEvent -= OnQuitLevel;
            LevelManager.GetInstance().LevelPassEvent -= OnLevelPass;
            CheckReward();
            Show();
        }
        #endregion   

        protected override void OnHide()
        {
            base.OnHide();
            // Cached UI images are cleared every time the panel hides.
            ResourceModule.ClearUIImageCache();
        }

        private void OnLevelLoaded()
        {
            Hide();
        }

        protected override void OnKeyClose()
        {
            OnReturn();
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Both indicators are cleared on every show.
            SetLoading(false);
            SetReflash(false);
            ShowEffect();
        }

        protected virtual void ShowEffect()
        {
            StartCoroutine(IShowEffect());
        }
        /// <summary>
        /// After two frame ends, the push list slides from y -600 to 0 over 0.5 s, the Menu child
        /// fades in and the Search child shakes; `DOKill` first stops earlier tweens so repeated
        /// shows do not stack.
        /// </summary>
        IEnumerator IShowEffect()
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            RectTransform content = PushListPanel.GetComponent<RectTransform>();
            content.DOKill();
            var cPos = content.anchoredPosition;

            cPos.y = -600;
            content.anchoredPosition = cPos;
            content.DOAnchorPosY(0, 0.5f);

            // `Find` with a plain name looks only at direct children, so Menu and Search must be
            // children of this transform; a `CanvasGroup` is added when Menu lacks one so the fade
            // has a target.
            CanvasGroup group = transform.Find("Menu").GetComponent<CanvasGroup>();
            if (group == null)
            {
                group = transform.Find("Menu").gameObject.AddComponent<CanvasGroup>();
            }
            group.DOKill();
            group.alpha = 0;
            group.DOFade(1, 0.5f);
            RectTransform search = transform.Find("Search").GetComponent<RectTransform>();
            search.DOKill();
            search.localScale = Vector3.one;
            TweenUtils.DoShakeScaleXY(search, 0.5f);
        }
    }
}
