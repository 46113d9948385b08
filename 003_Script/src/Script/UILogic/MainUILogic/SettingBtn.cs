/*
 * A button that plays the edit sound and dispatches an "open" UICoreEvent for SettingPanel, on
 * click or on the Setting hotkey.
 */
using Script.Manager.GameAudio;
using Script.Module.System;
using Script.UILogic.Setting;
using UgcCore.EventCore;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class SettingBtn : MainUI
    {
        private Button _btn;

        protected override void OnInited()
        {
            base.OnInited();
            _btn = GetComponent<Button>();
            _btn.onClick.AddListener(OnBtnClick);
        }

        public override bool OnKeyDown(string key)
        {
            if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.Setting, key))
            {
                OnBtnClick();
            }
            // The base handler runs after this check, and its result is returned: true from
            // MainUI, so the key keeps propagating.
            return base.OnKeyDown(key);
        }

        private void OnBtnClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.EDIT);
            UIEventDispatcher.GetInstance().Dispatch(new UICoreEvent(typeof(SettingPanel), "open"));
        }
    }
}
