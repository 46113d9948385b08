/*
 * A waiting overlay whose object becomes active at once while its Waiting graphic appears only
 * after a delay. Show restarts the timer with the delay and hides the graphic. OnDelayShow reveals
 * it, and OnDisable stops the timer so hiding before it fires keeps the graphic off.
 */
using Script.Module.UI;
using UgcCore.TimerCore;
using UnityEngine;

namespace Script.UILogic.Component {
    [DisallowMultipleComponent]
    public class PromptWaiting : GameUIMono {
        private static PromptWaiting _prompt;
        private TimerDelay _delay;
        public GameObject Waiting;

        private void Awake() {
            if (_delay == null) {
                _delay = new TimerDelay(1, OnDelayShow, true);
            }
            _prompt = this;
            Hide();
        }

        private void OnDisable() {
            _delay?.Stop();
        }

        private void OnDelayShow() {
            Waiting.SetActive(true);
        }

        private void ResetDelay(float time) {
            _delay.Reset(time, OnDelayShow);
            _delay.Start();
        }

        public override int GetLayerIndex() {
            return 4;
        }

        public static void Show(float showWaitingDelay = 0) {
            // The timer is reset before the object is activated; the default delay is 0.
            _prompt.ResetDelay(showWaitingDelay);
            _prompt.Waiting.SetActive(false);
            _prompt.gameObject.SetActive(true);
        }

        public static void Hide() {
            _prompt.gameObject.SetActive(false);
        }
    }
}
