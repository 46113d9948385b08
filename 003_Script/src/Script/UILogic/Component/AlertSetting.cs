/*
 * A confirm panel with a visible countdown that closes itself when time runs out. ShowWithKey
 * localizes the message, stores three callbacks and starts UpdateTime repeating once per second.
 * OK, Cancel or the countdown each run their own callback and then call Close. Close clears all
 * callbacks and stops the repeat.
 */
using System;
using I2.Loc;
using Script.Manager.GameAudio;
using Script.UILogic.Common;
using UgcCore.UICore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Component {
    [DisallowMultipleComponent]
    public class AlertSetting : UIMonoBehaviour {
        private static AlertSetting _alert;
        public UText Message;
        public Text timeText;
        public Button OkBtn;
        public Button CancelBtn;
        private Action okAction;
        private Action cancelAction;
        private Action autoCloseAction;
        private int currentTime;

        private void Awake() {
            gameObject.SetActive(false);
            _alert = this;
            OkBtn.onClick.AddListener(OnOk);
            CancelBtn.onClick.AddListener(OnCancel);
        }

        public static AlertSetting GetInstance() {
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

        private void OnAutoClose() {
            autoCloseAction?.Invoke();
            Close();
        }

        private void Close() {
            gameObject.SetActive(false);
            okAction = null;
            cancelAction = null;
            autoCloseAction = null;
            // Stopping the repeat here keeps a closed panel from ticking on into OnAutoClose
            // later.
            CancelInvoke("UpdateTime");
        }

        public void ShowWithKey(string key, Action okEvent, Action cancelEvent, Action autoCloseEvent, int time) {
            _alert.gameObject.SetActive(true);
            _alert.SetTextKey(key);
            this.okAction = okEvent;
            this.cancelAction = cancelEvent;
            this.autoCloseAction = autoCloseEvent;
            this.currentTime = time;
            UpdateText();
            // The first tick comes one second after showing, so the starting value stays on screen
            // for a full second.
            InvokeRepeating("UpdateTime", 1f, 1f);
        }

        void UpdateText() {
            timeText.text = currentTime.ToString();
        }

        void UpdateTime() {
            currentTime--;
            UpdateText();
            // Closes at -1 rather than 0, so 0 is shown for a second: time 3 displays 3, 2, 1, 0
            // and auto-closes about four seconds after showing.
            if (currentTime <= -1) {
                OnAutoClose();
            }
        }

        private void SetTextKey(string key) {
            Message.SetTerm(key);
        }

        public override int GetLayerIndex() {
            return 3;
        }
    }
}
