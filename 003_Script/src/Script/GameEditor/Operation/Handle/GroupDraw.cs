/*
 * Places a saved set of blocks as one group object. The constructor parses each block's JSON to
 * find the group's combined bounds. Create serializes the whole list into a GroupBlockData at the
 * touched world point and makes a single group object from it. The drag methods then move that
 * object, preview its target cells and snap it to the grid on release. Create must run before any
 * drag, locate or lift call, because those all use the object it makes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Script.GameEditor.EditorAction;
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using UgcCore.DataCore;
using UgcCore.ObjectCore.Data;
using UnityEngine;

namespace Script.GameEditor.Operation.Handle
{
    /// <summary>
    /// 创建组件主线
    /// </summary>
    public class GroupDraw : OperationHandleBase, IDrawBlock
    {
        private GroupBlock _groupObject;
        /// <summary>
        /// Pairs of an int and a block's JSON; bounds are computed from the JSON part only.
        /// </summary>
        private readonly List<UTuple<int, string>> _originalString;
        /// <summary>
        /// Only its size is used, by IsAreaInRange.
        /// </summary>
        private Bounds _bounds;

        /// <summary>
        /// 构造参数
        /// </summary>
        /// <param name="listString"></param>
        public GroupDraw(List<UTuple<int, string>> listString)
        {
            _originalString = listString;
            CaculateBounds();
        }

        private void CaculateBounds()
        {
            List<CommonObjectData> blockDatas = new List<CommonObjectData>();
            foreach (UTuple<int, string> utuple in _originalString)
            {
                CommonObjectData commonObjectData = JsonConvert.DeserializeObject<CommonObjectData>(utuple.Item2);
                blockDatas.Add(commonObjectData);
            }

            // The box starts with zero size at the first block's center, so Encapsulate grows from
            // a real point; an empty list gives a zero box at the origin.
            _bounds = new Bounds(_originalString.Count > 0 ? (Vector2) blockDatas[0].GetCenterPoint() : Vector2.zero, Vector3.zero);
            foreach (CommonObjectData blockData in blockDatas)
            {
                // Example: a 1x1 block at (0, 0) and a 2x1 block at (3, 0) give bounds from x -0.5
                // to 4, which is 4.5 wide and 1 high.
                _bounds.Encapsulate(new Bounds((Vector2) blockData.GetCenterPoint(), blockData.Size));
            }
        }

        public bool Create(Vector2 point)
        {
            GroupBlockData blockData = new GroupBlockData()
            {
                BlockGroupData = JsonConvert.SerializeObject(_originalString),
                Position = _gameApplication.AppCamera.GetPositionFromScreenPoint(point)
            };
            _groupObject = EditAction.CreateObject((int)Manager.Object.ObjectSpecialSrcId.GroupBlockSrcId, blockData) as GroupBlock;
            return true;
        }

        public bool CanLocateImmediately()
        {
            return false;
        }


        public void Locate(Vector2 screenPoint)
        {
            Locate(screenPoint, _groupObject);
            HideLocation();
        }

        public void StartDrag(Vector2 screenPoint)
        {
            Lift();
        }


        public void EndDrag(Vector2 screenPoint)
        {
            Locate(screenPoint);
            HideLocation();
        }

        public Vector2 GetPosition()
        {
            return _groupObject.GetPosition();
        }

        public void Drag(Vector2 screenPoint)
        {
            _groupObject.Drag();
            var newPoint = (Vector2) _gameApplication.AppCamera.GetPositionFromScreenPoint(screenPoint);
            // Skips the move and the preview redraw when the finger's world point hasn't changed.
            if (newPoint.Equals(GetPosition()))
            {
                return;
            }

            _groupObject.SetPosition(newPoint);
            // The range check uses the group's full bounds size around the grid cell under the
            // finger.
            if (!IsAreaInRange(screenPoint))
            {
                HideLocation();
            }
            else
            {
                DrawLocation();
            }
        }

        public void DrawLocation()
        {
            DrawLocation(_groupObject);
        }

        public void DragDraw(Vector2 screenPoint)
        {
        }

        public void Dispose()
        {
        }

        public bool IsAreaInRange(Vector2 point)
        {
            return IsAreaInRange(point, _bounds.size);
        }

        public void RemoveLocated()
        {
            EditAction.RemoveObject(_groupObject);
        }

        public void Lift()
        {
            // Lifting also draws the preview at once, before any Drag call.
            _groupObject.Lift();
            DrawLocation();
        }

        public IEditable GetDrawObject()
        {
            return _groupObject;
        }
    }
}
