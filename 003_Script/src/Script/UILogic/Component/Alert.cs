/*
 * A single global message box driven through static calls. OnInited stores the instance in _alert
 * and hides it, so Show and ShowWithKey work only after initialization. Each call applies a style,
 * picks the button set, replaces the close callback, writes the message, resets the return label
 * and shows the panel. Every button hides the panel first and then passes an AlertCloseType to the
 * callback, so a callback can open a new alert without it being hidden afterwards.
 */
using System;
using I2.Loc;
using Script.Manager.GameAudio;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Component {
    /// <summary>
    /// 通用提示框,通用全局界面
    /// </summary>
    [DisallowMultipleComponent]
    public class Alert : CommonPanel {
        private static Alert _alert;
        public UText Message;
        public Button OkBtn;
        public Button CancelBtn;
        public Button ReturnBtn;
        public Button CloseBtn;
        public Image background;
        public Image mask;
        /// <summary>
        /// Only one callback is held. A new Show or ShowWithKey before the user closes the current
        /// alert replaces it, and the earlier callback never fires.
        /// </summary>
        private Action<AlertCloseType> ClickAction;
        private Sprite defaultStyle;
        public Sprite whiteStyle;

        protected override void OnInited() {
            _alert = this;
            OkBtn.onClick.AddListener(OnOk);
            CancelBtn.onClick.AddListener(OnCancel);
            // The close button reports Cancel, the same as the cancel button.
            CloseBtn.onClick.AddListener(OnCancel);
            ReturnBtn.onClick.AddListener(OnReturn);
            // Remembers the inspector sprite so the Default style can restore it after White was
            // used.
            defaultStyle = background.sprite;
            Hide();
        }

        private void OnReturn() {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.RETURN);
            Hide();
            DispatchEvent(AlertCloseType.Return);
        }

        private void OnOk() {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            Hide();
            DispatchEvent(AlertCloseType.OK);
        }

        private void OnCancel() {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            Hide();

            DispatchEvent(AlertCloseType.Cancel);
        }

        private void DispatchEvent(AlertCloseType type) {
            // A null callback is allowed; the button then only closes the alert.
            if (ClickAction == null) {
                return;
            }
            ClickAction(type);
        }

        public override bool OnKeyDown(string keyString) {
            return false;
        }

        public override bool OnKeyUp(string keyString) {
            return false;
        }

        [Obsolete]
        public static Alert Show(string message, AlertShowType showType = AlertShowType.OK_Cancel, Action<AlertCloseType> closeAction = null, AlertStyle alertStyle = AlertStyle.Default) {
            _alert.SetStyle(alertStyle);
            _alert.ShowHideButton(showType);
            _alert.ClickAction = closeAction;
            _alert.SetMessage(message);
            _alert.SetReturnButton();
            _alert.Show();
            return _alert;
        }

        public void SetStyle(AlertStyle alertStyle) {
            switch (alertStyle) {
                case AlertStyle.Default:
                    _alert.background.sprite = defaultStyle;
                    // Default dims the screen behind the box with alpha 200/255, about 0.78; White
                    // leaves the mask fully transparent.
                    _alert.mask.color = new Color(0, 0, 0, 200f/255);
                    break;
                case AlertStyle.White:
                    _alert.background.sprite = whiteStyle;
                    _alert.mask.color = new Color(0, 0, 0, 0);
                    break;
            }
        }

        public static Alert ShowWithKey(string localizeKey, AlertShowType showType = AlertShowType.OK_Cancel, string[] termParams = null, Action<AlertCloseType> closeAction = null, AlertStyle alertStyle = AlertStyle.Default) {
            _alert.SetStyle(alertStyle);
            _alert.ShowHideButton(showType);
            _alert.ClickAction = closeAction;
            _alert.SetTerm(localizeKey, termParams);
            _alert.SetReturnButton();
            _alert.Show();
            return _alert;
        }

        public void SetReturnButton(string localizeKey = null) {
            // Runs on every show, so a label from a previous alert never carries over. A null or
            // empty key falls back to common_confirm.
            ReturnBtn.GetComponentInChildren<Localize>(true).SetTerm(string.IsNullOrEmpty(localizeKey) ? "common_confirm" : localizeKey, "common_confirm");
        }

        private void ShowHideButton(AlertShowType showType) {
            // OK_Cancel shows OK and Cancel, Return shows only Return, and any other value hides
            // all three. CloseBtn is not touched here.
            OkBtn.gameObject.SetActive(showType == AlertShowType.OK_Cancel);
            CancelBtn.gameObject.SetActive(showType == AlertShowType.OK_Cancel);
            ReturnBtn.gameObject.SetActive(showType == AlertShowType.Return);
        }

        private void SetTerm(string key, string[] localizeParams = null) {
            // The raw key is written first, then Message.SetTerm localizes it with the parameters.
            SetMessage(key);
            Message.SetTerm(key, localizeParams);
        }

        private void SetMessage(string message) {
            Message.text = message;
        }

        public override int GetLayerIndex() {
            return 3;
        }
    }
}
