/*
 * Fills a player profile panel from the account module's current account and lets the player edit
 * their name, signature and portrait. OnShow reads the id, signature, nickname, level and
 * experience. It reloads the portrait sprite only when the stored icon id differs from the sprite
 * on screen. Name and signature edits open modal panels that call the account module's setters.
 * The module's success event re-runs OnShow so the panel redraws, and its failure event shows a
 * localized alert. Portrait editing saves the previous sprite so that closing the selector can
 * undo a preview.
 */
using System;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Account {
    public class ProfileView : BaseView {
        public Button copyIdBtn;
        public Button shareBtn;
        public Text idText;
        public Button modifyNameBtn;
        public Text lvText;
        public Text nameText;
        public Image icon;
        public Slider expSlider;
        public Text expText;
        public GameObject powerMaxTime;
        public Text signText;
        public Button modifySignBtn;
        public PortraitSelectView portraitSelect;
        public GameObject signView;

        private int curPower;
        private int maxPower;
        private int StaminaRecoverInterval;
        private int second;
        /// <summary>
        /// Sprite shown before the portrait selector opened; ClosePortraitSelect puts it back,
        /// discarding any preview picked in the selector. It is not cleared after being restored.
        /// </summary>
        private Sprite oldIcon;

        /// <summary>
        /// Wires the buttons and selector callbacks once. The icon's GameObject must carry a
        /// Button, because the result of GetComponent&lt;Button&gt;() is used without a check.
        /// </summary>
        private void Awake() {
            shareBtn.onClick.AddListener(OnShareBtn);
            modifyNameBtn.onClick.AddListener(OnBtnModifyName);
            modifySignBtn.onClick.AddListener(OnBtnModifySign);
            icon.GetComponent<Button>().onClick.AddListener(OnBtnModifyIcon);
            portraitSelect.OnSelectChanged = OnIconSelectChanged;
            portraitSelect.OnClose = ClosePortraitSelect;
        }

        private void OnUpdatePlayerFailedEvent(int code, string error) {
            // Picks the alert text from the error code, using system_exception as the fallback
            // key, and shows it with a single Return button.
            Alert.ShowWithKey(NetError.GetErrorMessageKey(code, "system_exception"), AlertShowType.Return);
        }

        public void ClosePortraitSelect() {
            // Restores only when a sprite was saved; the Unity object test also treats a destroyed
            // sprite as absent.
            if (oldIcon) {
                icon.sprite = oldIcon;
            }

            portraitSelect.Hide();
            // signView and the selector swap visibility: signView is hidden while the selector is
            // open and shown again here.
            signView.SetActive(true);
        }

        private void OnIconSelectChanged(PortraitData arg1, Sprite sprite) {
            // Preview only: the sprite changes on screen, but nothing is sent to the account
            // module here.
            icon.sprite = sprite;
        }

        private void OnBtnModifyIcon() {
            // The sprite must be saved before showing the selector, because OnIconSelectChanged
            // overwrites icon.sprite while it is open.
            oldIcon = icon.sprite;
            signView.SetActive(false);
            portraitSelect.Show();
        }

        protected override void OnInited() {
            base.OnInited();
            portraitSelect.Init();
            // The share reward listener is registered once, at init, while the account events
            // follow enable and disable.
            GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().AddEventListener("ShareEvent.RewardEvent", OnBuyPowerCallback);
        }

        private void OnEnable() {
            // These are subscribed while the view is active and removed in OnDisable. A hidden
            // view therefore neither redraws nor raises alerts on account updates, and repeated
            // enables don't stack handlers.
            GameManager.GetInstance().GetModule<Module.Account.AccountModule>().UpdatePlayerSuccessEvent += OnUpdatePlayerSuccess;
            GameManager.GetInstance().GetModule<Module.Account.AccountModule>().UpdatePlayerFailedEvent += OnUpdatePlayerFailedEvent;
        }

        private void OnDisable() {
            GameManager.GetInstance().GetModule<Module.Account.AccountModule>().UpdatePlayerSuccessEvent -= OnUpdatePlayerSuccess;
            GameManager.GetInstance().GetModule<Module.Account.AccountModule>().UpdatePlayerFailedEvent -= OnUpdatePlayerFailedEvent;
        }

        private void OnBuyPowerCallback(UgcCore.EventCore.CoreEvent obj) {
            // The event must be a ShareEvent: the as cast gives null for any other type, and the
            // Data access on the next line would then throw.
            var shareEvent = obj as Events.ShareEvent;
            ShareData shareData = shareEvent.Data.ShareData;
            // Either of the two reward slots holding type 202 is enough to request fresh power
            // data.
            if (shareData.ShareRewardType1 == 202 ||
                shareData.ShareRewardType2 == 202) {
                GameManager.GetInstance().GetModule<Module.GameRequestModule>().GetPowerMessage();
            }
        }

        private void OnShareBtn() {
            Manager.GameAudio.AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            Debug.Log("OnShareBtn");
        }

        private void OnUpdatePlayerSuccess(Module.Account.AccountInfo obj) {
            // Re-reads every field, which also closes the portrait selector and shows signView
            // again.
            OnShow();
        }

        protected override void OnShow() {
            var info = GameManager.GetInstance().GetModule<Module.Account.AccountModule>().CurrentAccount;
            idText.text = info.Index.ToString();
            signText.text = GameManager.GetInstance().GetModule<Module.Account.AccountModule>().GetSignature();
            nameText.text = GameManager.GetInstance().GetModule<Module.Account.AccountModule>().GetNickName();
            var levelData = Manager.Config.DataConfigManager.GetInstance().GetConfigData<Config.ConfigData.PlayerLevelConfigData>("player_level_data").GetPlayerLevel(info.roleData.level);
            // Both operands are cast to float so the ratio isn't truncated by integer division.
            // For example, exp 50 with NextLevelExp 200 gives a slider value of 0.25 and the text
            // 50/200.
            float progress = (float)info.roleData.exp / (float)levelData.NextLevelExp;
            expSlider.value = progress;
            expText.text = string.Format("{0}/{1}", info.roleData.exp, levelData.NextLevelExp);
            lvText.text = info.roleData.level.ToString();
            portraitSelect.Hide();
            signView.SetActive(true);
            // The sprite's name doubles as the loaded icon id, so an unchanged icon skips the
            // config lookup and sprite creation on each redraw.
            if ((icon.sprite == null) || (info.roleData.icon != icon.sprite.name)) {
                var portraitData = Manager.Config.DataConfigManager.GetInstance().GetConfigData<Config.ConfigData.PortraitConfigData>("portrait_data").GetPortrait(info.roleData.icon);
                icon.sprite = Module.Resource.ResourceModule.CreateUISprite(Manager.Config.GameConfigData.GetPortraitPath(portraitData.IconPath), icon.rectTransform.rect);
                // Tagging is skipped when CreateUISprite returned nothing, so the next OnShow
                // tries the load again.
                if (icon.sprite) {
                    icon.sprite.name = info.roleData.icon;
                }
            }
        }

        private void OnBuyConfirm(AlertCloseType obj) {
            // Raises a BuyStaminaPanel UI event for other listeners; the alert's close type is not
            // inspected.
            GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(
                new UgcCore.EventCore.EventImplements.CommonEvent("BuyStaminaPanel"));
        }

        private void OnBtnModifyName() {
            Manager.GameAudio.AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            UgcCore.EventCore.UIEventDispatcher.GetInstance().GetPanel<ModifyNamePanel>().Show(GameManager.GetInstance().GetModule<Module.Account.AccountModule>().GetNickName(), (name) => {
                // A true result from ContainsRestrictedWord counts as a restricted word: an alert is
                // shown and nothing is sent.
                if (Module.KeywordFilter.RestrictWordFilterModule.ContainsRestrictedWord(name)) {
                    Alert.ShowWithKey("sensitive_word", AlertShowType.Return);
                    return;
                }

                var roleData = GameManager.GetInstance().GetModule<Module.Account.AccountModule>().CurrentAccount.roleData;
                // An unchanged name sends no request, so no success event and no redraw follow.
                if (name != roleData.nickName) {
                    GameManager.GetInstance().GetModule<Module.Account.AccountModule>().SetPlayerName(name);
                }
            });
        }

        private void OnBtnModifySign() {
            Manager.GameAudio.AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            UgcCore.EventCore.UIEventDispatcher.GetInstance().GetPanel<ModifySignPanel>()
                .Show(GameManager.GetInstance().GetModule<Module.Account.AccountModule>().GetSignature(), (desc) => {
                    var roleData = GameManager.GetInstance().GetModule<Module.Account.AccountModule>().CurrentAccount.roleData;
                    // Unlike the name, the signature is sent without a restricted-word check and
                    // without comparing it to the current value.
                    GameManager.GetInstance().GetModule<Module.Account.AccountModule>().SetPlayerSign(desc);
                });
        }

        private void OnLikeBtn() {
            Manager.GameAudio.AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            // Shows the account_like_all message with four fixed term parameters and a single
            // Return button.
            Alert.ShowWithKey("account_like_all", AlertShowType.Return, new[] {
                "LEVEL", "200", "DECORATE", "100"
            });
        }
    }
}
