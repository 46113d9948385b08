/*
 * A toggle that switches a level between editing and test play, by click or hotkey. A click plays
 * a sound and dispatches an EditPlayEvent carrying the requested state. It then deactivates the
 * button and reactivates it 0.25 seconds later, which blocks repeated presses in that window. Each
 * game-state change sets the toggle on only for EditPlay.
 */
using System.Collections;
using Script.Events;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Game.State;
using Script.Module.System;
using UnityEngine;


namespace Script.UILogic.MainUILogic
{
    public class EditorRunBtn : MainUI
    {
        private PageToggle _toggle;

        protected override void OnInited()
        {
            base.OnInited();
            _toggle = GetComponent<PageToggle>();
            _toggle.onValueChanged.AddListener(OnBtnClick);
            _gameManager.GameStateChangedEvent += OnStateChanged;
        }

        private void OnStateChanged(GameStateDefine obj)
        {
            _toggle.isOn = obj == GameStateDefine.EditPlay;
        }

        public override bool OnKeyDown(string key)
        {
            base.OnKeyDown(key);
            // The hotkey that applies depends on the toggle: ReturnEdit while running, EditPlay
            // while editing. Returning false makes MainUIController stop offering the key to later
            // UIs.
            if (_toggle.isOn && HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.ReturnEdit, key))
            {
                OnBtnClick(false);
                return false;
            }
            else if (!_toggle.isOn && HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.EditPlay, key))
            {
                OnBtnClick(true);
                return false;
            }
            return true;
        }

        private void OnBtnClick(bool isRun)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.EDIT);
            var editPlayEvent = new EditPlayEvent("EditorRun")
            {
                IsRun = isRun
            };
            _uiEventCenter.DispatchEvent(editPlayEvent);
            gameObject.SetActive(false);
            // The coroutine runs on the application's executor because Unity cannot start or
            // continue a coroutine on this object while it is inactive.
            _gameApplication.GetCoroutineExecutor().StartCoroutine(EnabledBtn());
        }

        IEnumerator EnabledBtn()
        {
            yield return new WaitForSeconds(0.25f);
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Stays visible in edit-play, where the base class would hide it, so the test run can be
        /// stopped.
        /// </summary>
        protected override void OnEditPlayState()
        {
            base.Visible = true;
        }
    }
}
