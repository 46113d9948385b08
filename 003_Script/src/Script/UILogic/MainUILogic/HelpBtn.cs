/*
 * A button that plays a click sound and opens EditHelpPanel through the panel controller.
 */
using Script.Manager.GameAudio;
using Script.UILogic.Common;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class HelpBtn : MainUI
    {
        protected override void OnInited()
        {
            base.OnInited();
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.CLICK);
            _panelController.ShowPanel<EditHelpPanel>();
        }
    }
}
