/*
 * A toggle for erase mode. Toggling it, or pressing the Erase hotkey, plays a sound and dispatches
 * an EraseEvent with the selected state. The editor's "enter_state" event sets IsOn to whether the
 * new operation state is Erase. When hotkeys change, the label shows the keys bound to Erase.
 */
using Script.Events;
using Script.GameEditor.Operation.State;
using Script.Manager.GameAudio;
using Script.Module.System;
using UgcComponent;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class EraserBtn : MainUI
    {
        private UToggle _btn;

        public Text text;

        protected override void OnInited()
        {
            base.OnInited();
            _btn = GetComponent<UToggle>();
            _btn.onValueChanged.AddListener(OnErase);
            GameStateEdit.AddEditEvent("enter_state", OnEmtpy);
            HotKeyModule.HotKeyChangedEvent += OnKeyChanged;
        }

        private void OnKeyChanged()
        {
            if (text)
            {
                text.text = HotKeyModule.KeyListToUpString(HotKeyModule.GetEditorHotKeyList(HotKeyActionDefine.Erase));
            }
        }

        private void OnErase(bool isSelect)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.EDIT);
            _uiEventCenter.DispatchEvent(new EraseEvent(isSelect));
        }
     
        private void OnEmtpy(CoreEvent obj)
        {
            OperationStateEvent operationStateEvent = obj as OperationStateEvent;
            _btn.IsOn = operationStateEvent.State == OperationStateDefine.Erase;
        }

        public override bool OnKeyDown(string key)
        {
            base.OnKeyDown(key);
            if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.Erase, key))
            {
                // Dispatches the opposite of the current toggle state without setting IsOn here.
                // IsOn follows later enter_state events.
                OnErase(!_btn.IsOn);
            }
            // Returns true even after handling the key, so other UIs still receive it.
            return true;
        }
    }
}
