/*
 * Gesture handler base whose long press callback takes the position and elapsed time and does
 * nothing until a subclass overrides it.
 */
using UgcCore.GestureExecutor.EventHandler;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Script.GameEditor.EditFingerHandler
{
    [DisallowMultipleComponent]
    public class LongPressHandler : GestureHandler
    {
        public virtual void OnLong(Vector2 position, float elapsedTime)
        {
        }
    }
}
