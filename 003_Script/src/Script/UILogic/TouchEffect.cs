/*
 * Touch feedback that plays a frame animation where the screen is touched. It is visible only in
 * the empty state. Each frame with at least one touch, Update converts the latest touch's screen
 * point to UI coordinates through the app canvas, moves the effect there, and replays the
 * animation. It starts at (-999, -999) and uses layer 4.
 */
using Script.UILogic.Component;
using Script.UILogic.MainUILogic;
using UnityEngine;

namespace Script.UILogic
{
    public class TouchEffect : MainUI
    {
        public FrameAnimation AnimationFrame;
        RectTransform _rectTransform;

        protected override void OnInited()
        {
            base.OnInited();
            _rectTransform = GetComponent<RectTransform>();
            // The effect starts at this position until the first touch moves it.
            _rectTransform.anchoredPosition = new Vector2(-999, -999);
        }

        public override int GetLayerIndex()
        {
            return 4;
        }

        void Update()
        {
            if (Input.touchCount > 0)
            {
                // Uses the last entry of Input.touches. With two fingers down, that is the second
                // one in the array. While a touch is held, this runs every frame.
                OnPointerDown(Input.touches[Input.touchCount - 1].position);
            }
        }

        protected override void OnEditState()
        {
            Visible = false;
        }

        protected override void OnPlayState()
        {
            Visible = false;
        }

        protected override void OnEmptyState()
        {
            Visible = true;
        }

        public void OnPointerDown(Vector2 position)
        {
            // The converted point is assigned to anchoredPosition, so it must be in the parent's
            // anchored UI space.
            _gameApplication.AppUiCanvas.ScreenPointToUIPoint(position,out var result);
            _rectTransform.anchoredPosition = result;
            AnimationFrame.Stop();
            AnimationFrame.Play();
        }
    }
}
