/*
 * Finger-up handler that passes the release position to FingerUpEvent after the base handling.
 */
using UgcCore.GestureExecutor.EventHandler;
using System;
using UnityEngine;

namespace Script.Module.EditTool
{
    public class EditMoveBarUp : FingerUpHandler
    {
        public event Action<Vector2> FingerUpEvent;
        public override void OnUp(Vector2 position)
        {
            base.OnUp(position);
            FingerUpEvent?.Invoke(position);
        }
    }
}
