/*
 * A button that dispatches a "copy_paste" CopyPasteEvent, with a click sound, when clicked or when
 * the Copy hotkey is pressed. When hotkeys change, the label shows the keys bound to Copy.
 */
using Script.GameEditor.Operation.State;
using Script.Manager.GameAudio;
using Script.Module.System;
using UgcCore.EventCore;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class PasteBtn : MainUI
    {
        public Text text;
        
        protected override void OnInited()
        {
            base.OnInited();
            GetComponent<Button>().onClick.AddListener(OnClick);
            HotKeyModule.HotKeyChangedEvent += OnKeyChanged;
        }

        private void OnKeyChanged()
        {
            if (text)
            {
                text.text = HotKeyModule.KeyListToUpString(HotKeyModule.GetEditorHotKeyList(HotKeyActionDefine.Copy));
            }
        }

        public override bool OnKeyDown(string key)
        {
            base.OnKeyDown(key);
            if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.Copy, key))
            {
                OnClick();
            }
            // Returns true after handling, so the key keeps reaching other UIs.
            return true;
        }

        private void OnClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            _uiEventCenter.DispatchEvent(new Events.GameEditEvent.CopyPasteEvent("copy_paste"));
        }
    }
}
