/*
 * Keeps a horizontal slider in step with the camera's x position over the stage. The slider range
 * is the stage view area narrowed by half the camera view width on each side. That keeps the
 * camera's view inside the stage. The range is recomputed when the stage's right edge changes,
 * when the camera resizes, or when the panel becomes visible. Dragging the slider moves the
 * camera. Camera moves write back into the slider under a guard flag, so that write does not move
 * the camera again.
 */
using Script.Events;
using Script.Manager.Game;
using Script.UILogic.MainUILogic;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UI.MainUILogic
{
    public class MoveStageSlider : MainUI
    {
        public Slider MoveSlider;
        private UgcCore.GameApplicationCore.GameApplication _app;
        /// <summary>
        /// True only while OnCameraMove writes the slider from the camera, so OnValueChanged can
        /// ignore that change.
        /// </summary>
        private bool _moveSetValue;

        protected override void OnInited()
        {
            base.OnInited();
            _app = GameManager.GetInstance().GetApplication();
            // The range is set before the value, so the camera position is not clamped against the
            // slider's previous range.
            CaculateValue();
            MoveSlider.onValueChanged.AddListener(OnValueChanged);
            _app.AppStage.ViewRightEdgeChangedEvent += OnViewEdgeChanged;
            _app.AppCamera.CameraResizeEvent += OnCameraResize;
            _app.AppCamera.CameraMoveEvent += OnCameraMove;
        }

        private void OnCameraMove()
        {
            _moveSetValue = true;
            MoveSlider.value = _app.AppCamera.GetPosition().x;
            _moveSetValue = false;
        }

        protected override void SetVisible()
        {
            base.SetVisible();
            if (Visible)
            {
                CaculateValue();
            }
        }

        private void CaculateValue()
        {
            CaculateMinMax();
            float value = _app.AppCamera.GetPosition().x;
            MoveSlider.value = value;
        }

        private void CaculateMinMax()
        {
            var rect = _app.AppCamera.GetViewBounds();
            var stageRect = _app.AppStage.GetViewArea();
            // Example: a stage view area from x 0 to 100 and a camera view width of 20 give a
            // range of 10 to 90. These are the centre positions at which the view just touches
            // each stage edge.
            MoveSlider.minValue = _app.AppStage.GetViewArea().x + rect.width * .5f;
            MoveSlider.maxValue = stageRect.xMax - rect.width * .5f;
        }

        private void OnCameraResize(float size)
        {
            // A resize changes the view width, so both the range and the current value are
            // recomputed.
            CaculateValue();
        }

        private void OnViewEdgeChanged()
        {
            CaculateMinMax();
        }

        private void OnValueChanged(float value)
        {
            if (_moveSetValue)
            {
                return;
            }

            // Only x is replaced; the camera keeps its y and z.
            var pos = _app.AppCamera.GetPosition();
            pos.x = value;
            _app.AppCamera.MoveTo(pos);
        }
    }
}
