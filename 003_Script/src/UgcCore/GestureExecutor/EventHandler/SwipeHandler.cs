using UgcCore.Define;
using UnityEngine;

namespace UgcCore.GestureExecutor.EventHandler
{
    [DisallowMultipleComponent]
    public class SwipeHandler : GestureHandler
    {
        /// <summary>
        /// Empty hook. Override it to handle a swipe from startPoint.
        /// </summary>
        public virtual void OnSwipe(Vector2 startPoint, SwipeDirection _direction)
        {
        }
    }
}
