/*
 * Raises LongPressEvent with the component itself after the base long-press handling. The
 * component and its collider both start off, and OnEnable and OnDisable keep the collider switched
 * on or off together with the component.
 */
using System;
using Script.GameEditor.EditFingerHandler;
using UnityEngine;

namespace Script.GameEditor.EditTool
{
    public class EditLongPress : LongPressHandler
    {
        private Collider _collider;
        public event Action<EditLongPress> LongPressEvent;

        private void Awake()
        {
            _collider = GetComponent<Collider>();
            enabled = false;
            _collider.enabled = false;
        }

        public override void OnLong(Vector2 position, float elapsedTime)
        {
            base.OnLong(position, elapsedTime);
            LongPressEvent?.Invoke(this);
        }

        private void OnDestroy()
        {
            // Dropping all subscribers on destroy keeps the event from holding on to listeners
            // after this object is gone.
            LongPressEvent = null;
        }

        private void OnEnable()
        {
            _collider.enabled = true;
        }

        private void OnDisable()
        {
            _collider.enabled = false;
        }
    }
}
