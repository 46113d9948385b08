/*
 * Finger-up hook, one per GameObject; OnUp is empty until overridden.
 */
using UnityEngine;

namespace UgcCore.GestureExecutor.EventHandler
{
    [DisallowMultipleComponent]

    public class FingerUpHandler : GestureHandler
    {
        public virtual void OnUp(Vector2 position) { }
    }
}
