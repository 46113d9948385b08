/*
 * Shared base for the editor's place and move handles. The constructor fetches the game
 * application, the stage config and the pre-locate gizmo once. Its helpers snap an object's center
 * and size to a grid-aligned center, expand that center into the object's cells, and check whether
 * a box fits the stage. They also paint a preview of target cells, red where that layer is already
 * taken and blue where it is free, and finally move objects onto the grid, deleting whatever they
 * cover on the same layer.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Script.Interfaces;
using Script.UILogic.Common;
using UgcCore.DataCore;
using Script.Manager.Game;
using Script.Manager.Object.ObjectLogic;
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore;
using UgcCore.StageCore.Gizmos.Renderer;
using UgcCore.StageCore.StageGizmos;
using UnityEngine;

namespace Script.GameEditor.Operation.Handle
{
    public abstract class OperationHandleBase
    {
        protected readonly GameApplication _gameApplication;
        protected readonly StageConfig _stageConfig;
        protected readonly GameManager _gameManager;
        protected StageGizmosPreLocate _stageGizmosPreLocate;

        protected OperationHandleBase()
        {
            _gameManager = GameManager.GetInstance();
            _gameApplication = _gameManager.GetApplication();
            _stageConfig = _gameApplication.AppStage.GetStageConfig();
            _stageGizmosPreLocate = _gameApplication.AppStage.GetGizmos<StageGizmosPreLocate>();
        }


        /// <summary>
        /// 计算包围盒
        /// </summary>
        /// <returns></returns>
        public Bounds CaculateBounds(List<IDragable> list)
        {
            // The box starts with zero size at the first item's center, and an empty list gives a
            // zero box at the origin. Centers are cut to x and y, so only the 2D extent matters.
            Bounds bounds = new Bounds(list.Count > 0 ? (Vector2)list[0].GetCenterPoint() : Vector2.zero, Vector3.zero);
            foreach (IDragable dragable in list)
            {
                // Example: a 1x1 item at (0, 0) and a 3x3 item at (2, 2) give bounds from (-0.5,
                // -0.5) to (3.5, 3.5).
                bounds.Encapsulate(new Bounds((Vector2)dragable.GetCenterPoint(), dragable.GetSize()));
            }

            return bounds;
        }


        /// <summary>
        /// 计算包围盒
        /// </summary>
        /// <returns></returns>
        public Bounds CaculateBounds(List<IEditable> list)
        {
            // Same computation as the IDragable overload, for IEditable lists.
            Bounds bounds = new Bounds(list.Count > 0 ? (Vector2)list[0].GetCenterPoint() : Vector2.zero, Vector3.zero);
            foreach (IEditable dragable in list)
            {
                bounds.Encapsulate(new Bounds((Vector2)dragable.GetCenterPoint(), dragable.GetSize()));
            }

            return bounds;
        }


        /// <summary>
        /// Snaps a world center to where an object of this size must sit. Odd sizes use the stage
        /// position of the reference grid point. Even sizes are shifted half a cell toward the
        /// center. The result is then clamped against the left edge, the ground row and the stage
        /// top.
        /// </summary>
        protected Vector2 GetLocatedPoint(Vector3 centerPosition, Vector2 size)
        {
            var refPoint = _gameApplication.AppStage.GetRefGridPointByWorldPosition(centerPosition);
            var refStagePoint = _gameApplication.AppStage.GetStagePositionAtRefGridPoint(refPoint, true);
            //偶数宽度的定位格子是不一样的
            var stageGridPoint = refStagePoint;
            // The (int) cast truncates, so 2.9 counts as 2. Example: width 2, reference x 4.0,
            // center x 3.7: since 4.0 >= 3.7 the center becomes 3.5, and with center x 4.3 it
            // becomes 4.5.
            if ((int) size.x % 2 != 1) //偶数
            {
                if (refStagePoint.x >= centerPosition.x)
                {
                    stageGridPoint.x -= 0.5f;
                }
                else
                {
                    stageGridPoint.x += 0.5f;
                }
            }

            if ((int) size.y % 2 != 1)
            {
                if (refStagePoint.y >= centerPosition.y)
                {
                    stageGridPoint.y -= 0.5f;
                }
                else
                {
                    stageGridPoint.y += 0.5f;
                }
            }

            // Clamps compare the grid point, not the stage position. Example: width 4 with
            // reference x 1 gives 1 - 2 < 0, so the center x is forced to 2, which puts the left
            // edge at 0.
            if (refPoint.x - size.x * 0.5f < 0)
            {
                stageGridPoint.x = size.x * 0.5f;
            }

            // The bottom may not go below GroundRow, and the top may not reach the stage height.
            // The ground check wins when both fail.
            if (refPoint.y - size.y * 0.5f < _stageConfig.GroundRow)
            {
                stageGridPoint.y = size.y * 0.5f + _stageConfig.GroundRow;
            }
            else if (refPoint.y + size.y * 0.5f >= _stageConfig.GetStageHeight())
            {
                stageGridPoint.y = _stageConfig.GetStageHeight() - size.y * 0.5f;
            }
            

            return stageGridPoint;
        }

        /// <summary>
        /// Turns the object's cell offsets, which are relative to its center, into absolute points
        /// around the given center.
        /// </summary>
        protected List<Vector2> GetLocationPoints(Vector3 center, IDragable coreObject)
        {
            var lists = new List<Vector2>();
            foreach (var point in coreObject.GetLocationRelativeCenter())
            {
                lists.Add((Vector3) point + center);
            }

            return lists;
        }

        /// <summary>
        /// Appends into the caller's list so DrawLocation can reuse one list across objects.
        /// </summary>
        private void GetLocationPoints(Vector3 center, IDragable coreObject, ref List<Vector2> lists)
        {
            foreach (var point in coreObject.GetLocationRelativeCenter())
            {
                lists.Add((Vector3) point + center);
            }
        }

        protected bool IsAreaInRange(Vector2 screenPoint, Vector2 size)
        {
            // Checks a box of the given size centered on the stage position of the grid cell under
            // the screen point.
            var refPoint = _gameApplication.AppStage.GetRefGridPointAtScreenPoint(screenPoint);
            refPoint = _gameApplication.AppStage.GetStagePositionAtRefGridPoint(refPoint, true);
            return CheckRange(refPoint, size);
        }

        protected bool IsBoundsInRage(Bounds bounds)
        {
            // Expand takes the full size change, so each side shrinks by 0.5. Example: x from -0.5
            // to 1.5 becomes 0 to 1 and passes.
            bounds.Expand(-Vector3.one);
            if (bounds.min.x < 0)
            {
                return false;
            }

            if (bounds.max.x > _stageConfig.MaxColumnCount)
            {
                return false;
            }
            
            if (bounds.min.y < _stageConfig.GroundRow)
            {
                return false;
            }
            
            if (bounds.max.y > _stageConfig.RowCount)
            {
                return false;
            }
            
            return true;
        }

        private bool CheckRange(Vector2 stagePosition, Vector2 size)
        {
            // The 0.5 terms treat the size as whole cells around a cell center. Example: width 3
            // at x 1 gives 1 - 1.5 + 0.5 = 0 and is allowed, while at x 0 the result is -1 and it
            // is rejected.
            if (stagePosition.x - (size.x * 0.5) + 0.5 < 0)
            {
                return false;
            }

            if (stagePosition.x + (size.x * 0.5) - 0.5 > _stageConfig.MaxColumnCount)
            {
                return false;
            }

            if (stagePosition.y - (size.y * 0.5) + 0.5 < _stageConfig.GroundRow)
            {
                return false;
            }

            if (stagePosition.y + (size.y * 0.5) - 0.5 > _stageConfig.RowCount)
            {
                return false;
            }

            return true;
        }

        protected void DrawLocation(params IDragable[] dragables)
        {
            if (dragables == null)
            {
                return;
            }

            var locationPoints = new List<Vector2>();
            var locationRenderDatas = new List<LocationRenderData>();
            foreach (var dragable in dragables)
            {
                var center = GetLocatedPoint(dragable.GetCenterPoint(), dragable.GetSize());
                // The point list is cleared for each object, while the render list gathers cells
                // from all objects.
                locationPoints.Clear();
                GetLocationPoints(center, dragable, ref locationPoints);
                foreach (var point in locationPoints)
                {
                    var data = new LocationRenderData()
                    {
                        Point = point,
                        RenderColor = _gameApplication.ObjectHolder.HasObjectAtRefGrid(point, dragable.GetLayerIndex()) ? Color.red : Color.blue
                    };
                    locationRenderDatas.Add(data);
                }
            }

            // The whole preview goes to the gizmo in one call.
            _stageGizmosPreLocate.DrawLocation(locationRenderDatas);
        }

        public void HideLocation()
        {
            _stageGizmosPreLocate.Clear();
        }

        public bool Locate(Vector2 screenPoint, params EditObject[] list)
        {
            // When the touched cell is outside the stage edit area, the method returns false and
            // changes nothing; otherwise it always returns true.
            var refPoint = _gameApplication.AppStage.GetRefGridPointAtScreenPoint(screenPoint);
            if (!_gameApplication.AppStage.IsPointInStageEditArea(refPoint))
            {
                return false;
            }

            // All cells are released before any object is placed, so objects moved together don't
            // treat each other's old cells as covered.
            foreach (var dragable in list)
            {
                if (dragable.IsLocated)
                {
                    _gameApplication.ObjectHolder.RemoveGridLocation(dragable);
                }
            }


            foreach (var dragable in list)
            {
                //这里判断底层要计算的坐标点
                var center = (Vector3) GetLocatedPoint(dragable.GetCenterPoint(), dragable.GetSize());
                var locationPoints = GetLocationPoints(center, dragable);
                var objects = _gameApplication.ObjectHolder.GetCoverObjects(locationPoints, dragable.GetLayerIndex());
                // The object itself is taken out of the covered list so it isn't deleted along
                // with the others.
                objects.Remove(dragable);

                if (objects.Count > 0)
                {
                    // Anything the object lands on in its layer is deleted before the move.
                    EditorAction.EditAction.RemoveObjects(objects);
                }

                // MoveObject takes a position, not a center: the snapped center minus the object's
                // center offset.
                EditorAction.EditAction.MoveObject(dragable, center - dragable.GetCenterOffset());
            }

            return true;
        }
    }
}
