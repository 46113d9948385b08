/*
 * Moves one or more already placed editor objects together under a finger. StartDrag lifts them,
 * frees their grid cells and records each object's offset from the touch point and its starting
 * center. Drag keeps those offsets while previewing the target cells. EndDrag either snaps the
 * objects onto the grid or puts them back. Targets must be set before StartDrag, and Drag and
 * RestorePosition read the lists that StartDrag builds.
 */
using System.Collections.Generic;
using Script.Interfaces;
using Script.Manager.Object.ObjectLogic;
using UnityEngine;

namespace Script.GameEditor.Operation.Handle
{
    public class Drager : OperationHandleBase
    {
        private List<IDragable> _dragableList = new List<IDragable>();
        private List<Vector2> _dragDelta;
        private List<Vector3> _dragStartPoint;

        public void SetTarget(IDragable dragable)
        {
            _dragableList.Clear();
            _dragableList.Add(dragable);
        }

        public void SetTarget(List<IDragable> dragables)
        {
            // The caller's list is stored by reference, so later Clear calls from Dispose or the
            // single-target SetTarget act on that same list.
            _dragableList = dragables;
        }

        public void Lift()
        {
            foreach (var dragable in _dragableList)
            {
                dragable.Lift();
            }
        }

        public bool Locate(Vector2 screenPoint)
        {
            return Locate(screenPoint, _dragableList.ConvertAll(x => x as EditObject).ToArray());
        }

        public void Dispose()
        {
            _dragableList.Clear();
        }

        public void StartDrag(Vector2 screenPoint)
        {
            var dragPoint = (Vector2) _gameApplication.AppCamera.GetPositionFromScreenPoint(screenPoint);
            _dragDelta = new List<Vector2>();
            _dragStartPoint = new List<Vector3>();
            foreach (var dragable in _dragableList)
            {
                dragable.Lift();
                if (dragable.IsLocated)
                {
                    // Cells are released first so that the preview and Locate don't see the moving
                    // objects' own cells as occupied.
                    _gameApplication.ObjectHolder.RemoveGridLocation(dragable as UgcCore.ObjectCore.Logic.CoreObject);
                }

                // Example: a touch at (5, 3) on an object at (4, 2) stores (1, 1), and Drag later
                // places the object at the touch point minus (1, 1), so the grab point stays under
                // the finger.
                _dragDelta.Add(dragPoint - (Vector2) dragable.GetPosition());
                // The center is stored rather than the position; RestorePosition converts it back
                // by subtracting the center offset.
                _dragStartPoint.Add(dragable.GetCenterPoint());
            }

            Lift();
        }

        public void Drag(Vector2 screenPoint)
        {
            var dragPoint = (Vector2) _gameApplication.AppCamera.GetPositionFromScreenPoint(screenPoint);
            for (var i = 0; i < _dragableList.Count; i++)
            {
                var dragable = _dragableList[i];
                dragable.Drag();
                var newPoint = dragPoint - _dragDelta[i];
                dragable.SetPosition(newPoint.x, newPoint.y);
            }

            // The preview is drawn only while the combined bounds of all targets fit the stage;
            // otherwise it is cleared.
            var bounds = CaculateBounds(_dragableList);
            if (IsBoundsInRage(bounds))
            {
                DrawLocation(_dragableList.ToArray());
            }
            else
            {
                HideLocation();
            }
        }

        public void RestorePosition()
        {
            for (var i = 0; i < _dragableList.Count; i++)
            {
                var dragable = _dragableList[i];
                dragable.SetPosition(_dragStartPoint[i] - dragable.GetCenterOffset());
                // Re-registers the grid cells that StartDrag removed.
                _gameApplication.ObjectHolder.UpdateLocation(dragable as UgcCore.ObjectCore.Logic.CoreObject);
            }
        }

        public bool IsAreaInRange(Vector2 screenPoint)
        {
            // The screen point is not read; the check uses the targets' current combined bounds.
            var bounds = CaculateBounds(_dragableList);
            return IsBoundsInRage(bounds);
        }

        public void EndDrag(Vector2 screenPoint)
        {
            // Objects return to where the drag began when they are out of range or when Locate
            // refuses because the touched cell is outside the stage edit area.
            if (!IsAreaInRange(screenPoint))
            {
                RestorePosition();
            }
            else if (!Locate(screenPoint))
            {
                RestorePosition();
            }
            HideLocation();
        }
    }
}
