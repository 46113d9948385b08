/*
 * Two buttons step the shared ViewModule's zoom level, which is fetched from the game manager in
 * Awake. A label shows the resulting percentage, refreshed once at start and after each step.
 */
using Script.Manager.Game;
using Script.Module.View;
using UgcCore.GameApplicationCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit
{
    public class BossEditZoomArea : MonoBehaviour
    {
        public Button ZoomIn;
        public Button ZoomOut;
        public Text   PercentText;

        private ViewModule _viewModule;

        private void Awake()
        {
            ZoomOut.onClick.AddListener(OnZoomIn);
            ZoomIn.onClick.AddListener(OnZoomOut);
            _viewModule = GameManager.GetInstance().GetModule<ViewModule>();
            RefreshPercent();
        }

        private void OnZoomIn()
        {
            _viewModule.ZoomIn();
            RefreshPercent();
        }

        private void OnZoomOut()
        {
            _viewModule.ZoomOut();
            RefreshPercent();
        }

        private void RefreshPercent()
        {
            PercentText.text = _viewModule.GetLevelPercent().ToString();
        }
    }
}
