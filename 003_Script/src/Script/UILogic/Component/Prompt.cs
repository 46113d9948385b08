/*
 * A persistent toast with a seconds countdown, shown and hidden through static calls on one
 * instance kept across scene loads. Show trims the text, restarts CheckTime once per second and
 * displays the count as (5s). CheckTime subtracts one second and hides the toast at zero or below.
 */
using Script.Module.UI;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Component {
    [DisallowMultipleComponent]
    public class Prompt : GameUIMono {
        private static Prompt _prompt;
        public Text PromptText;
        public Text CountDown;
        private float _duration;

        private void Awake() {
            _prompt = this;
            DontDestroyOnLoad(this);
            Hide();
        }

        public static void Show(string promptText, float duration = 5f) {
            _prompt.ShowPrompt(promptText, duration);
        }

        private void ShowPrompt(string promptText, float duration = 5f) {
            PromptText.text = promptText.Trim();
            _duration = duration;
            UpdateCountDown();
            gameObject.SetActive(true);
            // Cancelling first makes a second Show restart the countdown instead of running two
            // timers.
            CancelInvoke("CheckTime");
            InvokeRepeating("CheckTime", 1f, 1f);
        }

        void CheckTime() {
            _duration--;
            // Fractions count down too: 2.5 shows (2.5s), (1.5s), (0.5s) and hides on the third
            // tick.
            if (_duration <= 0) {
                Hide();
                return;
            }
            UpdateCountDown();
        }

        void UpdateCountDown() {
            CountDown.text = "(" + _duration + "s" + ")";
        }

        public static void Hide() {
            _prompt.HidePrompt();
        }

        private void HidePrompt() {
            CancelInvoke("CheckTime");
            gameObject.SetActive(false);
        }

        public override int GetLayerIndex() {
            return 4;
        }
    }
}
