/*
 * A toggle for music editing. Switching it plays a sound and dispatches a MusicEvent. When
 * switched on, it asks UIEventDispatcher to show only this button; when switched off, it resets
 * the normal UI display. The editor's "enter_state" event sets IsOn to whether the operation state
 * is EditorMusic.
 */
using Script.Events;
using Script.GameEditor.Operation.State;
using Script.Manager.GameAudio;
using UgcComponent;
using UgcCore.EventCore;
using UnityEngine;

namespace Script.UILogic.MainUILogic
{
    public class MusicBtn : MainUI
    {
        private UToggle _toggle;
        
        protected override void OnInited()
        {
            base.OnInited();
            _toggle = GetComponent<UToggle>();
            _toggle.onValueChanged.AddListener(OnMusic);
            GameStateEdit.AddEditEvent("enter_state", OnEmtpy);
        }

        private void OnMusic(bool isOn)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.EDIT);
            _uiEventCenter.DispatchEvent(new MusicEvent(isOn));
            
            if (isOn)
            {
                UIEventDispatcher.GetInstance().OnlyOpen<MusicBtn>();
            }
            else
            {
                UIEventDispatcher.GetInstance().ResetShow();
            }
        }

        private void OnEmtpy(CoreEvent obj)
        {
            OperationStateEvent operationStateEvent = obj as OperationStateEvent;
            _toggle.IsOn = operationStateEvent.State == GameEditor.Operation.State.OperationStateDefine.EditorMusic;
        }
    }
}
