/*
 * Receives every gesture kind: down, up, tap, drag, two-finger drag, swipe, pinch, hover, long
 * press and wheel scroll. Pointer callbacks carry screen points, and most include the GameObject
 * selected under the pointer.
 */
using UgcCore.Define;
using UnityEngine;
#pragma warning disable CS1591


namespace UgcCore.Interfaces
{
    public interface IGestureHandler
    {
        void OnDown(Vector2 point, int fingerIndex, GameObject selectionObject);
        void OnUp(Vector2 point, int fingerIndex, GameObject selectionObject);
        void OnTap(Vector2 point, GameObject selectionObject);
        /// <summary>
        /// The index distinguishes fingers; delta is passed alongside start and current points.
        /// </summary>
        void OnDrag(GesturePhase phase, int index, GameObject selectionObject, Vector2 startPoint, Vector2 currentPoint, Vector2 delta);
        void OnTwoFingers(GesturePhase phase, Vector2 startPoint, Vector2 currentPoint, Vector2 delta);
        void OnSwipe(Vector2 startPoint, SwipeDirection direction);
        void OnPinch(GesturePhase phase, PinchDirection direction);
        void OnHover(HoverPhase phase, GameObject selectionObject, Vector2 currentPoint);
        void OnLongPress(Vector2 position, GameObject selectionObject, float elapsedTime);
        void OnWheelScroll(float delta);
    }
}
