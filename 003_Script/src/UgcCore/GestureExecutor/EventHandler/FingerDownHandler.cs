/*
 * Finger-down hook whose OnDown is empty until a subclass overrides it.
 */
using UnityEngine;

namespace UgcCore.GestureExecutor.EventHandler
{
    public class FingerDownHandler : GestureHandler
    {
        public virtual void OnDown(Vector2 point)
        {
        }
    }
}
