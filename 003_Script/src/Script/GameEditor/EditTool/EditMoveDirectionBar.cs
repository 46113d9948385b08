/*
 * A tappable direction bar. Awake hides its mesh and turns off its collider, and SetEnabled shows
 * or hides both together. A tap raises TapEvent after the base tap handling, and SetRotation turns
 * the bar about its local z axis.
 */
using System;
using Script.GameEditor.EditFingerHandler;
using UnityEngine;

namespace Script.GameEditor.EditTool
{
    public class EditMoveDirectionBar : TapHandler
    {
        private MeshRenderer _meshRenderer;
        private Collider _collider;
        public event Action TapEvent;

        private void Awake()
        {
            _meshRenderer = GetComponent<MeshRenderer>();
            _collider = GetComponent<Collider>();
            _meshRenderer.enabled = false;
            SetEnabled(false);
        }

        public void SetEnabled(bool visible)
        {
            _meshRenderer.enabled = visible;
            _collider.enabled = visible;
        }


        public override void OnTap(Vector2 point)
        {
            base.OnTap(point);
            TapEvent?.Invoke();
        }

        private void OnDestroy()
        {
            // Clearing subscribers on destroy stops the event from keeping listeners alive.
            TapEvent = null;
        }

        public override bool ProcessNext()
        {
            return false;
        }

        public void SetRotation(float angle)
        {
            // Only z is replaced, so the other axes keep their current local rotation; for example
            // (0, 180, 30) with angle 90 becomes (0, 180, 90).
            var currentTransformEulerAngles = transform.localEulerAngles;
            currentTransformEulerAngles.z = angle;
            transform.localEulerAngles = currentTransformEulerAngles;
        }
    }
}
