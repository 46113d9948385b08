/*
 * A button that plays a click sound and dispatches an "open" UICoreEvent for
 * BackgroundSettingPanel through UIEventDispatcher.
 */
using Script.Manager.GameAudio;
using UgcCore.EventCore;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class SelectBackgroundBtn : MainUI
    {
        private Button _btn;

        protected override void OnInited()
        {
            base.OnInited();
            _btn = GetComponent<Button>();
            _btn.onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            UIEventDispatcher.GetInstance().Dispatch(new UICoreEvent(typeof(BackgroundSettingPanel), "open"));
        }
    }
}
