/*
 * Provides drag behaviour for moving one edit object on the stage and showing where it would land.
 * OnDrag records the center of the object under the start point. DragObject lifts _selectedObject,
 * follows the pointer offset by _dragDelta and redraws the landing cells through the pre-locate
 * gizmo. LocateObject snaps an object to grid cells, removes whatever it covers and moves it
 * through EditAction, and RestorePosition puts _selectedObject back at the recorded start.
 * _selectedObject and _dragDelta are protected and not assigned in this class, yet DragObject,
 * DrawLocation and RestorePosition all act on them.
 */
using System.Collections.Generic;
using Script.Events;
using Script.GameEditor.EditorAction;
using Script.Interfaces;
using Script.Manager.Object.ObjectLogic;
using Script.Operation;
using Script.Operation.Params;
using UgcCore.Define;
using UgcCore.EventCore.EventImplements;
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore.Gizmos.Renderer;
using UgcCore.StageCore.StageGizmos;
using UnityEngine;

namespace Script.GameEditor.Operation.State
{
    public class OperationStateDrag : OperationStateBase
    {
        protected readonly List<LocationRenderData> _locationDatas = new List<LocationRenderData>();

        /// <summary>
        /// Subtracted from the pointer's world position in DragObject; with a delta of (1,0,0) and
        /// the pointer at (5,3), the object is placed at (4,3) before z is forced to -2.
        /// </summary>
        protected Vector3 _dragDelta;

        protected EditObject _selectedObject;
        protected StageGizmosPreLocate _stageGizmosPreLocate;

        /// <summary>
        /// World center of the object under the drag start, captured in OnDrag; if no object is
        /// under the start point it keeps its previous value.
        /// </summary>
        protected Vector3 _dragStartPoint;

        public override OperationStateBase Init(GameApplication gameApplication, GameStateEdit gameStateEdit)
        {
            _locationDatas.Add(new LocationRenderData());
            return base.Init(gameApplication, gameStateEdit);
        }

        public override void EnterState(StateParams stateParams = null)
        {
            base.EnterState(stateParams);
            // Looked up on the first entry only and reused on later entries through ??=.
            _stageGizmosPreLocate ??= _gameApplication.AppStage.GetGizmos<StageGizmosPreLocate>();
        }

        public override void OnDrag(GesturePhase phase, GameObject selectionObject, Vector2 startPoint, Vector2 currentPoint, Vector2 deltaPoint)
        {
            base.OnDrag(phase, selectionObject, startPoint, currentPoint, deltaPoint);
            if (phase == GesturePhase.GesturePhaseStart)
            {
                var editObject = GetObjectAtScreenPoint(startPoint);
                if (editObject)
                {
                    _dragStartPoint = editObject.GetCenterPoint();
                }
            }
        }

        /// <summary>
        /// Projects the object's center to screen and snaps it with GetLocatedPoint. It then marks
        /// each cell red when another object on the same layer holds it, and blue otherwise. The
        /// cell shape comes from _selectedObject, while the occupancy check uses coreObject's layer
        /// and excludes coreObject itself.
        /// </summary>
        protected void DrawLocation(CoreObject coreObject)
        {
            if (!coreObject)
            {
                return;
            }
            Vector3 locatedPoint = GetLocatedPoint(_gameApplication.AppCamera.GetScreenPointFromWorldPosition(coreObject.GetCenterPoint()), _selectedObject);
            List<Vector2> locationPoints = GetLocationPoints(locatedPoint, _selectedObject);
            var list = new List<LocationRenderData>();
            foreach (var locationPoint in locationPoints)
            {
                LocationRenderData iLocationRenderData = new LocationRenderData
                {
                    Point = locationPoint,
                    RenderColor = _gameApplication.ObjectHolder.HasObjectAtRefGrid(locationPoint, coreObject.GetLayerIndex(), coreObject) ? Color.red : Color.blue
                };
                list.Add(iLocationRenderData);
            }
            // A fresh list is built and handed to the gizmo on every call.
            _stageGizmosPreLocate.DrawLocation(list);
        }

        protected void HideLocation()
        {
            _stageGizmosPreLocate.Clear();
        }

        protected void DragObject(Vector2 currentPoint, bool showLocationWhenOutRange = true)
        {
            if (!_selectedObject)
            {
                return;
            }
            // Lift runs before the equality check, so the object is lifted even when the pointer
            // has not moved.
            _selectedObject.Lift();
            Vector3 newUnScreenPosition = _gameApplication.AppCamera.GetPositionFromScreenPoint(currentPoint) - _dragDelta;
            // When the computed position equals the current one, both the move and the redraw are
            // skipped.
            if (newUnScreenPosition.Equals(_selectedObject.GetPosition()))
            {
                return;
            }
            newUnScreenPosition.z = -2f;
            _selectedObject.SetPosition(newUnScreenPosition);
            // Out of range, the landing cells are hidden only when showLocationWhenOutRange is
            // false; by default they are still drawn.
            if (!IsObjectAreaInRange(_selectedObject))
            {
                if (!showLocationWhenOutRange)
                {
                    HideLocation();
                    return;
                }
            }
            DrawLocation(_selectedObject);
        }

        /// <summary>
        /// Rebuilds a position from the recorded center by subtracting the center offset, the same
        /// conversion LocateObject applies before MoveObject.
        /// </summary>
        protected void RestorePosition()
        {
            _selectedObject.SetPosition(_dragStartPoint - _selectedObject.GetCenterOffset());
        }

        /// <summary>
        /// Turns the object's cell offsets, given relative to its center, into absolute points.
        /// Offsets (0,0) and (1,0) with the center at (3,4) yield (3,4) and (4,4), and z is dropped
        /// when each sum is stored as a Vector2.
        /// </summary>
        private List<Vector2> GetLocationPoints(Vector3 center, CoreObject coreObject)
        {
            var offsetList = coreObject.GetLocationRelativeCenter();
            var result = new List<Vector2>();
            foreach (var offset in offsetList)
            {
                result.Add((Vector3)offset + center);
            }
            return result;
        }

        /// <summary>
        /// Frees the object's current grid cells first and then checks the grid point under
        /// screenPoint. If that point is outside the edit area, the method returns with the grid
        /// location already removed. Otherwise it snaps the center, collects same-layer objects
        /// covering the target cells and offers them to HandleCoverObject before removing them and
        /// moving the object.
        /// </summary>
        protected void LocateObject(Vector2 screenPoint, CoreObject coreObject)
        {
            if (coreObject.IsLocated)
            {
                _gameApplication.ObjectHolder.RemoveGridLocation(coreObject);
            }
            Vector3 cursorPoint = _gameApplication.AppStage.GetRefGridPointAtScreenPoint(screenPoint);
            if (!_gameApplication.AppStage.IsPointInStageEditArea(cursorPoint))
            {
                return;
            }
            Vector3 locatedPoint = GetLocatedPoint(
                _gameApplication.AppCamera.GetScreenPointFromWorldPosition(coreObject.GetCenterPoint()), coreObject);
            List<CoreObject> coverObjects = _gameApplication.ObjectHolder.GetCoverObjects(
                GetLocationPoints(locatedPoint, coreObject), coreObject.GetLayerIndex());
            // Drops the object itself from the covers so the RemoveObjects call below never
            // deletes it.
            coverObjects.Remove(coreObject);
            // A true result from the hook ends locating with nothing removed or moved.
            if (HandleCoverObject(coverObjects))
            {
                return;
            }
            if (coverObjects.Count > 0)
            {
                EditAction.RemoveObjects(coverObjects);
            }
            // Subtracting the center offset converts the snapped center into the position
            // MoveObject receives.
            EditAction.MoveObject(coreObject, locatedPoint - coreObject.GetCenterOffset());
        }

        /// <summary>
        /// Hook for derived states; this base version returns false, so covered objects are
        /// removed.
        /// </summary>
        protected virtual bool HandleCoverObject(List<CoreObject> coverObjects)
        {
            return false;
        }
    }
}
