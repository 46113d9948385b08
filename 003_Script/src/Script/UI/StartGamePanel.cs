/*
 * Runs the main menu shown after login. It wires each menu button, keeps the role portrait, name
 * and level in step with account updates, and starts or stops the welcome music as levels are
 * edited, played or the player logs out. Most buttons play a click sound, dispatch a
 * StartGamePanelEvent naming the button, and either open a panel or hide this one. Some hand
 * control back through events such as close_level_list_panel or player_shop_hide, whose handlers
 * call Show again. Each OnShow refreshes role info and sends a mail list request; the reply
 * reaches CallBackSuccess, which sets the unread-mail marker.
 */
using DG.Tweening;
using Newtonsoft.Json.Linq;
using Script.Config;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Module.KeywordFilter;
using Script.Module.Resource;
using Script.Module.UI;
using Script.Net;
using Script.UILogic;
using Script.UILogic.AdventureLevel;
using Script.UILogic.Account;
using Script.UILogic.Common;
using Script.UILogic.Component;
using Script.UILogic.PlayerShop;
using Script.UILogic.Setting;
using Script.UILogic.Shop;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UI
{
    public class StartGamePanel : CommonPanel
    {
        public Button RoleInfoBtn;
        public Image RoleIconImage;
        public Text RoleNameText;
        public Text RoleLevelText;
        public Button AdventureBtn;
        public Button DailyStageBtn;
        public Button LevelLibBtn;
        public Button MyLevelBtn;
        public Button ShopBtn;
        public Button DealBtn;
        public Button FeedbackBtn;
        public Button PresentBtn;
        public Button ShareBtn;
        public Button SettingBtn;
        public Button MailBtn;
        public Button qqGroup;
        public Slider dailySlider;
        public Text dailyProgress;

        private int second;
        public GameObject annoumentNewIcon;
        public GameObject mailNewIcon;

        protected override void OnInited()
        {
            base.OnInited();
            RoleInfoBtn.onClick.AddListener(OnRoleInfo);
            AdventureBtn.onClick.AddListener(OnAdventure);
            DailyStageBtn.onClick.AddListener(OnDailyStage);
            LevelLibBtn.onClick.AddListener(OnLevelLib);
            MyLevelBtn.onClick.AddListener(OnMyLevel);
            ShopBtn.onClick.AddListener(OnShop);
            DealBtn.onClick.AddListener(OnDeal);
            FeedbackBtn.onClick.AddListener(OnFeedback);
            PresentBtn.onClick.AddListener(OnPresent);
            ShareBtn.onClick.AddListener(OnShare);
            SettingBtn.onClick.AddListener(OnSetting);
            MailBtn.onClick.AddListener(OnMail);
            qqGroup.onClick.AddListener(OnQQGroup);
            _uiEventCenter.AddEventListener("close_remote_level_list_panel", OnCloseRemoteLevelList);
            LevelManager.GetInstance().LevelCreatedEvent += OnLevelCreated;
            // Loads the welcome track here, before any PlayAudio call tries to play it.
            AudioManager.GetInstance().LoadMainUIAudio(UIAudioEvent.WELCOME);
            // Music stops when editing starts and resumes when either play or editing ends;
            // nothing here stops it when play begins.
            LevelManager.GetInstance().LevelPlayQuitEvent += PlayAudio;
            LevelManager.GetInstance().LevelEditEvent += StopAuido;
            LevelManager.GetInstance().LevelEditQuitEvent += PlayAudio;
            // Logout both stops the music and hides the panel; the LoginSuccessedEvent handlers
            // below show it and restart the music on the next login.
            _gameManager.GetModule<AccountModule>().LogoutEvent += StopAuido;
            _gameManager.GetModule<AccountModule>().LogoutEvent += Hide;

            // Already logged in, so show at once; each later login shows the panel and starts the
            // music again.
            if (_gameManager.GetModule<AccountModule>().HasLogin)
            {
                OnceEnterShow();
                PlayAudio();
            }
            _gameManager.GetModule<AccountModule>().LoginSuccessedEvent += OnceEnterShow;
            _gameManager.GetModule<AccountModule>().LoginSuccessedEvent += PlayAudio;

            _gameManager.GetModule<AccountModule>().UpdatePlayerSuccessEvent += OnUpdatePlayer;
            // Progress arrives as a fraction, which OnDailyStageProgress turns into a percentage
            // label.
            _uiEventCenter.AddEventListener("DailyStage_ProgressEvent", OnDailyStageProgress);
            _uiEventCenter.AddEventListener("RewardEvent.RefreshEvent", OnRewardEvent);
            _uiEventCenter.AddEventListener("update_annoument_event", OnUpdateAnnoument);
            // The announcement marker starts hidden until an update_annoument_event with isShow
            // true arrives.
            annoumentNewIcon.SetActive(false);

            // 检测是否有未读邮件
            _gameManager.GetModule<Script.Module.MailModule>().OnMailListSuccess += CallBackSuccess;
        }

        private void OnQQGroup()
        {
            _panelController.ShowPanel<ContactPanel>();
        }

        private void OnUpdateAnnoument(CoreEvent obj)
        {
            // Events of any other type dispatched under this name are ignored.
            if (obj is UpdateAnnoucementEvent e)
            {
                annoumentNewIcon.SetActive(e.isShow);
            }
        }

        private void OnRewardEvent(CoreEvent obj)
        {
            SetRoleInfo();
        }

        private void OnDailyStageProgress(CoreEvent e)
        {
            // The slider is switched on only to write the value and then off again, leaving it
            // non-interactive. The cast truncates: progress 0.456 gives 45.6 and shows 45%.
            dailySlider.enabled = true;
            var evt = e as DailyStageProgressEvent;
            dailySlider.value = evt.progress;
            dailyProgress.text = ((int)(evt.progress * 100)) + "%";
            dailySlider.enabled = false;
        }


        private void OnUpdatePlayer(AccountInfo obj)
        {
            SetRoleInfo();
        }

        protected override void OnShow()
        {
            base.OnShow();
            SetRoleInfo();

            // 检测是否有未读邮件
            MailListMessage mailListMessage = new MailListMessage();
            // Only the request is sent here; CallBackSuccess, subscribed to the mail module in
            // OnInited, updates the marker when a list result arrives.
            NetManager.GetInstance().SendCmdRequest(mailListMessage);
        }

        private void CallBackSuccess(MailListCallbackMessage obj)
        {
            // This branch is provisional, because the loop below always ends with its own
            // SetActive. The marker ends up shown exactly when some entry has Status 0: statuses
            // 1,0,1 show it, and 1,1 hide it even though TotalNum is 2.
            if (obj.TotalNum == 0)
            {
                mailNewIcon.SetActive(false);
            }
            else
            {
                mailNewIcon.SetActive(true);
            }

            foreach (MailRewardCallBackData item in obj.datas)
            {
                if (item.Status == 0)
                {
                    mailNewIcon.SetActive(true);
                    return;
                }
            }
            mailNewIcon.SetActive(false);
        }

        protected override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// 设置角色信息
        /// </summary>
        public void SetRoleInfo()
        {
            AccountInfo accountInfo = _gameManager.GetModule<AccountModule>().CurrentAccount;
            // Without role data nothing is updated, so the previous portrait and labels stay in
            // place.
            if (accountInfo.roleData == null) return;

            PortraitConfigData portraitConfigData = DataConfigManager.GetInstance().GetConfigData<PortraitConfigData>("portrait_data");
            // The account's icon id selects a portrait entry, and its path becomes a sprite sized
            // to the image's rect.
            PortraitData data = portraitConfigData.GetPortrait(accountInfo.roleData.icon);

            // Each widget is updated only when its reference is assigned and not destroyed, using
            // Unity's object truth test.
            if (RoleIconImage)
            {
                RoleIconImage.sprite = ResourceModule.CreateUISprite(GameConfigData.GetPortraitPath(data.IconPath),
                    RoleIconImage.rectTransform.rect);
            }

            if (RoleNameText)
            {
                RoleNameText.text = _gameManager.GetModule<AccountModule>().GetNickName();
            }

            if (RoleLevelText)
            {
                // A role at level 5 shows as Lv:5.
                RoleLevelText.text = string.Format("Lv:{0}", accountInfo.roleData.level);
            }

            PlayerLevelConfigData levelConfigData =
                DataConfigManager.GetInstance().GetConfigData<PlayerLevelConfigData>("player_level_data");
            PlayerLevelData playerLevelData = levelConfigData.GetPlayerLevel(accountInfo.roleData.level);
        }

        private void OnCloseRemoteLevelList(CoreEvent obj)
        {
            Show();
        }

        private void OnLevelCreated(LevelCreateType levelCreateType)
        {
            // Every newly created level hides the menu. A level created by music first runs the My
            // Level flow, which registers the return listener before hiding.
            if (levelCreateType == LevelCreateType.ByMusic)
            {
                OnMyLevel();
            }

            Hide();
        }

        private void PlayAudio()
        {
            AudioManager.GetInstance().PlayMainUIAudio(UIAudioEvent.WELCOME);
        }

        private void StopAuido()
        {
            AudioManager.GetInstance().StopMainUIAudio();
        }

        /// <summary>
        /// 第一次进入游戏后显示
        /// </summary>
        public void OnceEnterShow()
        {
            Show();
        }

        /// <summary>
        /// 其他面板关闭后重新显示
        /// </summary>
        /// <param name="obj"></param>
        private void OnHidePanel(CoreEvent obj)
        {
            Show();
        }

        private void OnRemoveInitedEvent()
        {
            // Takes itself off both level events whichever one fires first, so the pair that
            // OnMyLevel attached runs only once per visit.
            LevelManager.GetInstance().LevelEditInitedEvent -= OnRemoveInitedEvent;
            LevelManager.GetInstance().LevelPlayEvent -= OnRemoveInitedEvent;
        }

        /// <summary>
        /// 打开个人信息界面
        /// </summary>
        private void OnRoleInfo()
        {
            Hide();
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            _uiEventCenter.DispatchEvent(new StartGamePanelEvent(StartGamePanelButton.Account));
            // The menu is hidden first, then the account panel is fetched from the dispatcher and
            // shown.
            UIEventDispatcher.GetInstance().GetPanel<AccountPanel>().Show();
        }

        /// <summary>
        /// 打开冒险关卡面板
        /// </summary>
        private void OnAdventure()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            _uiEventCenter.DispatchEvent(new StartGamePanelEvent(StartGamePanelButton.Adventure));
            Hide();
            _panelController.ShowPanel<AdventureLevelPanel>();
        }

        /// <summary>
        /// 打开每日剧目面板
        /// </summary>
        private void OnDailyStage()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            _uiEventCenter.DispatchEvent(new StartGamePanelEvent(StartGamePanelButton.DailyStage));
            // Unlike most buttons, this one leaves the menu visible behind the daily stage panel.
            UIEventDispatcher.GetInstance().GetPanel<DailyStagePanel>().Show();
        }

        /// <summary>
        /// 打开关卡库面板
        /// </summary>
        private void OnLevelLib()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            _uiEventCenter.DispatchEvent(new StartGamePanelEvent(StartGamePanelButton.LevelLib));
            // No panel is opened here; the dispatched StartGamePanelEvent is the only hand-off.
            Hide();
        }

        /// <summary>
        /// 打开我的关卡面板
        /// </summary>
        private void OnMyLevel()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            Hide();
            _uiEventCenter.DispatchEvent(new StartGamePanelEvent(StartGamePanelButton.MyLevel));
            // Removing before adding stops repeated presses from stacking OnHidePanel handlers, so
            // closing the level list reshows the menu once.
            _uiEventCenter.RemoveListener("close_level_list_panel", OnHidePanel);
            _uiEventCenter.AddEventListener("close_level_list_panel", OnHidePanel);

            LevelManager.GetInstance().LevelEditInitedEvent += OnRemoveInitedEvent;
            LevelManager.GetInstance().LevelPlayEvent += OnRemoveInitedEvent;
        }

        /// <summary>
        /// 打开商店面板
        /// </summary>
        private void OnShop()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            _uiEventCenter.DispatchEvent(new StartGamePanelEvent(StartGamePanelButton.Shop));
            _gameManager.GetModule<UIModule>().GetPanelController().ShowPanel<ShopPanel>();
        }

        /// <summary>
        /// 打开玩家商店面板
        /// </summary>
        private void OnDeal()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            _uiEventCenter.DispatchEvent(new StartGamePanelEvent(StartGamePanelButton.PlayerShop));

            // The same remove-then-add pattern keeps a single shop-close handler registered.
            _uiEventCenter.RemoveListener("player_shop_hide", OnPlayerShopHide);
            _uiEventCenter.AddEventListener("player_shop_hide", OnPlayerShopHide);
            UIEventDispatcher.GetInstance().GetPanel<PlayerShopPanel>().Show();
            Hide();
        }

        /// <summary>
        /// 玩家商店关闭后重新显示
        /// </summary>
        private void OnPlayerShopHide(CoreEvent e)
        {
            // The handler removes itself before reshowing, so each shop visit brings the menu back
            // once.
            _uiEventCenter.RemoveListener("player_shop_hide", OnPlayerShopHide);
            OnHidePanel(e);
        }

        private void OnFeedback()
        {
            _panelController.ShowPanel<MobileFeedbackPanel>();
        }

        private void OnPresent()
        {
            _panelController.ShowPanel<AnnouncementPanel>();
        }

        private void OnShare()
        {
            _uiEventCenter.DispatchEvent(new ShareEvent("ShareEvent.ShowEvent",
                new ShareEventData {Type = 9}));
        }

        /// <summary>
        /// 打开设置面板
        /// </summary>
        private void OnSetting()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            _uiEventCenter.DispatchEvent(new StartGamePanelEvent(StartGamePanelButton.Setting));
            _panelController.ShowPanel<MobileGameSettingPanel>();
        }

        /// <summary>
        /// 打开邮件面板
        /// </summary>
        private void OnMail()
        {
            _gameManager.GetModule<UIModule>().GetPanelController().ShowPanel<MailPanel>();
        }

        /// <summary>
        /// 点击个人信息栏面板
        /// </summary>
        private void OnChangeAccount()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            Hide();
            _gameManager.GetModule<AccountModule>().Logout();
        }

        public override bool OnKeyDown(string keyString)
        {
            return false;
        }

        private void OnExit()
        {
            Application.Quit();
        }
    }
}
