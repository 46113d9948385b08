/*
 * Confirms leaving the level editor. A "quit_level" UI event shows the dialog and may carry a
 * callback. Confirm broadcasts "level_leave", hides the dialog, then runs and clears the callback,
 * while Cancel only clears it.
 */
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.GameAudio;
using Script.UILogic.Common;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UI
{
    /// <summary>
    /// 编辑器状态下退出游戏
    /// </summary>
    public class QuitEditPanel : CommonPanel
    {
        public Button ConfirmQuit;
        public Button CancelQuit;
        private Action quitAction;
        public override int GetLayerIndex()
        {
            return 3;
        }
        protected override void OnInited()
        {
            base.OnInited();
            _uiEventCenter.AddEventListener("quit_level", OnQuitLevel);

            ConfirmQuit.onClick.AddListener(OnConfirm);
            CancelQuit.onClick.AddListener(OnCancel);
        }

        private void OnCancel()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
            quitAction = null;
            Hide();
        }

        private void OnConfirm()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            _uiEventCenter.DispatchEvent(new LevelEditEvent("level_leave"));
            Hide();
            // Runs after "level_leave" is sent and the dialog is hidden; clearing it afterwards
            // makes it run only once.
            if (quitAction != null)
            {
                quitAction();
                quitAction = null;
            }
        }

        private void OnQuitLevel(UgcCore.EventCore.CoreEvent obj)
        {
            Visible = true;
            // The event must be a QuitEditEvent or the cast throws; a null QuitAction keeps any
            // callback stored earlier.
            var evt = (QuitEditEvent)obj;
            if (evt.QuitAction != null)
            {
                quitAction = evt.QuitAction;
            }
        }
    }
}
