/*
 * Drag-gesture hook whose OnDrag is empty until a subclass overrides it; a GameObject may hold
 * only one.
 */
using UgcCore.Define;
using UgcCore.Interfaces;
using UnityEngine;

namespace UgcCore.GestureExecutor.EventHandler
{
    [DisallowMultipleComponent]
    public class DragHandler : GestureHandler,IDragHandler
    {
        public virtual void OnDrag(GesturePhase phase, Vector2 startPoint,Vector2 currentPoint, Vector2 totalMove)
        {
        }
    }
}
