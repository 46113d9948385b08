/*
 * Drawing contract for placing blocks from screen points: a create step, a single-point Locate, or
 * StartDrag, Drag, DragDraw and EndDrag for multi-cell placement. It also covers range checks,
 * removal, lifting and disposal. GetDrawObject hands back the drawn object as an IEditable.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Script.Interfaces
{
    public interface IDrawBlock
    {
        bool Create(Vector2 point);

        bool CanLocateImmediately();

        void Locate(Vector2 screenPoint); //直接定位

        void StartDrag(Vector2 screenPoint); //多格子放置的开始点

        void EndDrag(Vector2 screenPoint);

        void Drag(Vector2 screenPoint);

        void DragDraw(Vector2 screenPoint);
        
        void Dispose();

        bool IsAreaInRange(Vector2 point);
        
        void RemoveLocated();
        
        void Lift();
        
        IEditable GetDrawObject();
    }
}
