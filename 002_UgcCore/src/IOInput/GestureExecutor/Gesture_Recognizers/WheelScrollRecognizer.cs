/*
 * Raises WheelScrollEvent each frame with the mouse scroll-wheel axis value, but only after the
 * global touch filter accepts and only when the value is non-zero.
 */
using System;
using UgcCore.GestureExecutor;
using UnityEngine;

namespace UgcCore.IOInput.GestureExecutor.Gesture_Recognizers
{
    internal class WheelScrollRecognizer : MonoBehaviour
    {
        public event Action<float> WheelScrollEvent;

        private void Update()
        {
            if (!FingerGestures.GlobalTouchFilter(3, Vector2.zero))
            {
                return;
            }
            var delta = Input.GetAxis("Mouse ScrollWheel");
            if (Math.Abs(delta) > float.Epsilon)
            {
                WheelScrollEvent?.Invoke(delta);
            }
        }
    }
}
