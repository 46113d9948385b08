/*
 * Two buttons and the ZoomIn/ZoomOut hotkeys zoom the view through ViewModule, playing the edit
 * sound each time.
 */
using Script.Manager.GameAudio;
using Script.Module.System;
using Script.Module.View;
using UnityEngine.UI;

namespace Script.UILogic.MainUILogic
{
    public class ScaleGridSlider : MainUI
    {
        public Button ZoomIn;
        public Button ZoomOut;
        protected override void OnInited()
        {
            base.OnInited();
            ZoomIn.onClick.AddListener(OnZoomIn);
            ZoomOut.onClick.AddListener(OnZoomOut);
        }

        public override bool OnKeyDown(string key)
        {
            base.OnKeyDown(key);
            // ZoomIn is checked first, and the else-if means one key triggers at most one zoom.
            if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.ZoomIn, key))
            {
                OnZoomIn();
            }
            else if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.ZoomOut, key))
            {
                OnZoomOut();
            }
            // Returns true so the key still reaches other UIs.
            return true;
        }

        private void OnZoomOut()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.EDIT);
            _gameManager.GetModule<ViewModule>().ZoomOut();
        }

        private void OnZoomIn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(Config.ConfigData.UIAudioEvent.EDIT);
            _gameManager.GetModule<ViewModule>().ZoomIn();
        }
    }
}
