/*
 * A two-button confirm panel with one static instance. Awake hides the object and registers it, so
 * GetInstance returns null until Awake has run. Show activates the panel and stores both
 * callbacks. Either button plays a click, runs its callback and then closes.
 */
using System;
using I2.Loc;
using Script.Manager.GameAudio;
using UgcCore.UICore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Component {
    [DisallowMultipleComponent]
    public class AlertSave : UIMonoBehaviour {
        private static AlertSave _alert;
        public Text Message;
        public Button OkBtn;
        public Button CancelBtn;
        private Action okAction;
        private Action cancelAction;
        private int currentTime;

        private void Awake() {
            gameObject.SetActive(false);
            _alert = this;
            OkBtn.onClick.AddListener(OnOk);
            CancelBtn.onClick.AddListener(OnCancel);
        }

        public static AlertSave GetInstance() {
            return _alert;
        }

        private void OnOk() {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            okAction?.Invoke();

            Close();
        }

        private void OnCancel() {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            cancelAction?.Invoke();

            Close();
        }

        private void Close() {
            // Callbacks run before this, so a callback that calls Show again has its panel hidden
            // and its new callbacks cleared here. Clearing makes each callback fire at most once
            // per Show.
            gameObject.SetActive(false);
            okAction = null;
            cancelAction = null;
        }

        public void Show(Action okEvent, Action cancelEvent) {
            gameObject.SetActive(true);
            this.okAction = okEvent;
            this.cancelAction = cancelEvent;
        }

        private void SetMessage(string message) {
            Message.text = message;
        }

        public override int GetLayerIndex() {
            return 3;
        }
    }
}
