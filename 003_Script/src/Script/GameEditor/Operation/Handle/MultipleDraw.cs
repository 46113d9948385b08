/*
 * Places several blocks at once, each kept as its own object. Create builds every block from its
 * id and JSON, measures their combined bounds, and shifts the blocks so that the bounds center
 * sits at the touched world point. StartDrag and Drag move the blocks together by fixed offsets,
 * and EndDrag snaps all of them to the grid. Dispose deletes any block that never got placed. The
 * bounds size from Create drives the range check, so Create must run first.
 */
using System.Collections.Generic;
using Script.Interfaces;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using UgcCore.DataCore;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.GameEditor.Operation.Handle
{
    public class MultipleDraw : OperationHandleBase, IDrawBlock
    {
        private List<UTuple<int, string>> _blockDataStringList;
        private List<EditObject> _list;
        private Vector3 _center;
        private List<Vector2> _dragDelta;
        private Bounds _bounds;

        public MultipleDraw(List<UTuple<int, string>> blockDataList)
        {
            _blockDataStringList = blockDataList;
        }

        public bool Create(Vector2 point)
        {
            _list = new List<EditObject>();

            List<IEditable> editables = new List<IEditable>(_list.Count);

            _center = _gameApplication.AppCamera.GetPositionFromScreenPoint(point);
            foreach (UTuple<int, string> blockData in _blockDataStringList)
            {
                var coreObject = ObjectManager.GetInstance().CreateObject(blockData.Item1, blockData.Item2);
                coreObject.CalculateLocation();

                _list.Add(coreObject as EditObject);
                editables.Add(coreObject as IEditable);
            }

            _bounds = CaculateBounds(editables);

            foreach (var coreObject in _list)
            {
                // Every block is shifted by the same vector, so the layout is kept. Example: with
                // bounds center (2, 1) and a touch at (10, 5), a block at (1, 0) moves to (9, 4).
                var newPoint = _center - _bounds.center + coreObject.GetPosition();
                // Each block keeps its own z, so only x and y are shifted.
                newPoint.z = coreObject.GetPosition().z;
                coreObject.SetPosition(newPoint);
            }

            return true;
        }

        public bool CanLocateImmediately()
        {
            return false;
        }


        public void Locate(Vector2 screenPoint)
        {
            Locate(screenPoint, _list.ToArray());
            HideLocation();
        }

        public void DrawLocation()
        {
            DrawLocation(_list.ConvertAll(x => x as IDragable).ToArray());
        }


        public void StartDrag(Vector2 screenPoint)
        {
            var dragPoint = (Vector2) _gameApplication.AppCamera.GetPositionFromScreenPoint(screenPoint);
            _dragDelta = new List<Vector2>();
            for (var i = 0; i < _list.Count; i++)
            {
                // The offsets are taken from block positions, so each block keeps its distance
                // from the finger during the drag.
                _dragDelta.Add(dragPoint - (Vector2) _list[i].GetPosition());
            }
        }

        public void Drag(Vector2 screenPoint)
        {
            var dragPoint = (Vector2) _gameApplication.AppCamera.GetPositionFromScreenPoint(screenPoint);
            for (var i = 0; i < _list.Count; i++)
            {
                var dragable = _list[i];
                dragable.Drag();
                var newPoint = dragPoint - _dragDelta[i];
                dragable.SetPosition(newPoint.x, newPoint.y);
            }

            // The range check uses the bounds size measured in Create; that size is not recomputed
            // as the blocks move.
            if (!IsAreaInRange(screenPoint))
            {
                HideLocation();
            }
            else
            {
                DrawLocation();
            }
        }


        public void EndDrag(Vector2 screenPoint)
        {
            // Locate(Vector2) already hides the preview after placing.
            Locate(screenPoint);
        }

        public void DragDraw(Vector2 screenPoint)
        {
        }

        /// <summary>
        /// 在拖动结束后会执行调用
        /// </summary>
        public void Dispose()
        {
            _bounds = new Bounds();
            RemoveUnLocated();
        }

        /// <summary>
        /// 判断是否在可编辑区域
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool IsAreaInRange(Vector2 point)
        {
            return IsAreaInRange(point, _bounds.size);
        }

        public void RemoveLocated()
        {
        }

        /// <summary>
        /// 移除未放置的块
        /// </summary>
        private void RemoveUnLocated()
        {
            // Handles Dispose being called before Create, when _list is still null.
            if (_list == null)
            {
                return;
            }

            foreach (var coreObject in _list)
            {
                // Only blocks that were never placed are deleted; placed ones stay on the stage.
                // The list is cleared afterwards either way, so the handle forgets all of them.
                if (!coreObject.IsLocated)
                {
                    ObjectManager.GetInstance().RemoveObject(coreObject);
                }
            }

            _list.Clear();
        }

        public void Lift()
        {
            // Lift before Create does nothing.
            if (_list == null)
            {
                return;
            }

            foreach (var dragable in _list)
            {
                dragable.Lift();
            }

            DrawLocation();
        }

        public IEditable GetDrawObject()
        {
            // Returns null, since the blocks are separate objects and none of them stands for the
            // whole set.
            return null;
        }
    }
}
