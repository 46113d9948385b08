/*
 * Drag callback with phase, start point, current point and total-move vector.
 */
using UgcCore.Define;
using UnityEngine;
#pragma warning disable CS1591


namespace UgcCore.Interfaces
{
    public interface IDragHandler
    {
        void OnDrag(GesturePhase phase, Vector2 startPoint, Vector2 currentPoint, Vector2 totalMove);
    }
}
