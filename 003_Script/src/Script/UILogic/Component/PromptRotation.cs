/*
 * A loading indicator that cycles SpriteList frames alongside a LoadPrompt, shown and hidden
 * through static calls on one instance. Show can also run an action after 0.02 seconds or hide
 * itself after a timed delay. Hide stops the pending action, the timer and the LoadPrompt, and
 * IsShow mirrors the visible state.
 */
using System;
using System.Collections;
using Script.Config.ConfigData;
using Script.Module.UI;
using UgcCore.TimerCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Component {
    [DisallowMultipleComponent]
    public class PromptRotation : GameUIMono {
        public LoadPrompt _loadPrompt;
        public RectTransform image;
        public Sprite[] SpriteList;
        public Image Icon;
        private float speed = 2f;
        private int _index;
        private static PromptRotation _promptRotation;
        private static TimerDelay _delay;
        private float _currentTime;
        public static bool IsShow { get; private set; }
        private static Coroutine _delayCoroutine;

        void Awake() {
            _promptRotation = this;
            Hide();
        }

        void Start()
        {
            _loadPrompt.Init();
        }

        private void OnEnable() {
            _index = 0;
            _currentTime = 0;
        }

        private void LateUpdate() {
            // At most one frame step happens per LateUpdate, since only one 0.03 s slice is used
            // per call; on slow frames the leftover time carries over. The modulo wraps _index
            // before it is used.
            if (_currentTime > 0.03f) {
                _index %= SpriteList.Length;
                Icon.sprite = SpriteList[_index++];
                _currentTime -= 0.03f;
            }
            _currentTime += Time.deltaTime;
        }

        public override int GetLayerIndex() {
            return 4;
        }

        public static void Show(Action delayExe) {
            Show();
            if (_delayCoroutine != null) {
                _promptRotation.StopCoroutine(_delayCoroutine);
            }
            // Only one delayed action is pending at a time, and a new call drops the previous one.
            // The action runs at least 0.02 s after the indicator is activated, and a Hide before
            // then cancels it.
            _delayCoroutine = _promptRotation.StartCoroutine(DelayExe(delayExe));
        }

        private static IEnumerator DelayExe(Action delayExe) {
            yield return new WaitForSeconds(0.02f);
            delayExe?.Invoke();
            _delayCoroutine = null;
        }

        public static void Show() {
            IsShow = true;
            _promptRotation.gameObject.SetActive(true);
            _promptRotation._loadPrompt.Show();
        }

        public static void Show(float duration) {
            if (duration <= 0) {
                Show();
                return;
            }
            // While the indicator is visible, a timed call changes nothing and starts no timer. A
            // non-positive duration shows it until Hide is called.
            if (_promptRotation.gameObject.activeInHierarchy) {
                return;
            }
            _delay = new TimerDelay(duration, Hide);
            _delay.Start();
            Show();
        }

        public static void Hide() {
            if (_delayCoroutine != null) {
                _promptRotation.StopCoroutine(_delayCoroutine);
            }
            IsShow = false;
            _promptRotation.gameObject.SetActive(false);
            _delay?.Stop();
            _promptRotation._loadPrompt.Hide();
        }
    }
}
