using UgcCore.Define;
using UnityEngine;

namespace UgcCore.GestureExecutor.EventHandler
{
    [DisallowMultipleComponent]
    public class SwipeHandler : GestureHandler
    {
        /// <summary>
        /// This method is not virtual, so subclasses can hide this empty method but cannot override
        /// it.
        /// </summary>
        public void OnSwipe(Vector2 startPoint, SwipeDirection _direction)
        {
        }
    }
}
