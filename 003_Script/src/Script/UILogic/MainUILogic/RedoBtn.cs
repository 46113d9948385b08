/*
 * A button that plays the edit sound and shows or hides the debug module's DebugPanel on each
 * click.
 */
using Script.Manager.GameAudio;
using Script.Module.Debug;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class RedoBtn : MainUI
    {
        protected override void OnInited()
        {
            base.OnInited();
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        private void OnClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.EDIT);
            _gameManager.GetModule<DebugModule>().DebugPanel.ShowOrHide();
        }
    }
}
