/*
 * Manages a rope object whose start and end bars can be dragged cell by cell in the editor, with a
 * row of cloned segment meshes drawn between them. ContentUpdated finds the "start", "end" and
 * "rope_segment" children, places the bars from the rope data, lays out the segments and attaches
 * the physics rope component. A long press on either bar sets _currentBar, raises EnterEditEvent,
 * brings the rope forward and shows drag arrows. MoveToGrid then moves that bar within the width,
 * height and angle limits of the rope settings, and EditEnd snaps it, saves both points and
 * rebuilds the physics rope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Script.GameEditor;
using Script.GameEditor.EditorAction;
using Script.GameEditor.EditTool;
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using Script.Module.Object.ObjectData;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore.Gizmos.Renderer;
using UgcCore.StageCore.StageGizmos;
using UgcCore.Utils;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class Rope : CollidableObject, IBarEditObject, IRestorable
    {
        /// <summary>
        /// Raised with this rope when a bar long press starts a bar edit; Destroy drops every
        /// subscriber.
        /// </summary>
        public event Action<IBarEditObject> EnterEditEvent;
        private PhysicsProject.Scripts.Physics.PhysicsItemRope _physicsItemRope;
        /// <summary>
        /// Segment clones currently shown between the bars; ClearList destroys them before each
        /// rebuild.
        /// </summary>
        private readonly List<Transform> _segmentList = new List<Transform>();
        public RopeData _ropeData { get; private set; }
        private Transform _startBar;
        private Transform _endBar;
        private Transform _ropeSegment;
        /// <summary>
        /// Step between segment clones: the segment's rendered width times its lossy x scale, plus
        /// a 0.06 gap.
        /// </summary>
        private float _segmentSpacing;
        private EditLongPress _startBarLongPress;
        private EditLongPress _endBarLongPress;
        private EditMoveBarDrag _startDragBar;
        private EditMoveBarDrag _endDragBar;
        /// <summary>
        /// Half a grid cell, added in MoveToGrid so a bar lands on the centre of a cell rather than
        /// its corner.
        /// </summary>
        private Vector2 _gridOffset;
        /// <summary>
        /// Bar being edited, set by the long press handlers; MoveToGrid and EditEnd read it, so a
        /// long press must come first.
        /// </summary>
        private Transform _currentBar;
        private PhysicsProject.Scripts.ScriptableObjects.PhysicsRopeSettings _ropeSettings;
        private StageGizmosPreLocate _gizmosPreLocate;
        /// <summary>
        /// Reused buffer of preview cells passed to the pre-locate gizmo.
        /// </summary>
        private readonly List<LocationRenderData> _locationDatas = new List<LocationRenderData>();

        public Rope(Module.Object.ObjectData.RopeData objectData) : base(objectData)
        {
            _gizmosPreLocate = _gameApplication.AppStage.GetGizmos<StageGizmosPreLocate>();
            _gridOffset = _gameApplication.AppStage.GetStageConfig().HalfGridSize;
        }

        protected override void InitContainer()
        {
            base.InitContainer();
            // The as cast leaves _ropeData null if the object data is not a RopeData.
            _ropeData = _objectData as RopeData;
            _ropeSettings = GetConfigData<PhysicsProject.Scripts.ScriptableObjects.PhysicsRopeSettings>();
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void ContentUpdated()
        {
            _startBar = _content.transform.Find("start");
            _endBar = _content.transform.Find("end");
            _ropeSegment = _content.transform.Find("rope_segment");
            // The bars must sit at the saved points before the segments are laid out between them.
            UpdatePosition();
            // Example: a bounds width of 0.5 at scale 1 gives 0.5, then 0.56 once the 0.06 gap is
            // added.
            _segmentSpacing = _ropeSegment.GetComponent<MeshRenderer>().bounds.size.x *
                 _ropeSegment.transform.lossyScale.x;
            _segmentSpacing += 0.06f;
            CreateSegmentLine();
            _physicsItemRope = _container.GetComponent<PhysicsProject.Scripts.Physics.PhysicsItemRope>();
            // The physics rope is only created on the first content update; later updates reuse
            // the existing component.
            if (_physicsItemRope == null)
            {
                _physicsItemRope = _container.gameObject
                    .AddComponent<PhysicsProject.Scripts.Physics.PhysicsItemRope>();
                // Generated first from the bar transforms, then again from their world positions
                // with z forced to 0.5.
                _physicsItemRope.Generate(_startBar, _endBar, false);
                var startPos = _startBar.position;
                startPos.z = .5f;
                var endPos = _endBar.position;
                endPos.z = .5f;
                _physicsItemRope.Generate(startPos, endPos);
            }

            // The base update runs last, after the bars, segments and physics component are in
            // place.
            base.ContentUpdated();
        }

        private void OnLongPressStart(EditLongPress obj)
        {
            // The start bar becomes the edited bar, and its arrows are shown while the end bar's
            // are cleared.
            _currentBar = _startBar;
            EnterEditObjectState();
            ShowDirectionBar(_startDragBar, _endDragBar);
            TopRope();
        }

        private void OnLongPressEnd(EditLongPress obj)
        {
            _currentBar = _endBar;
            EnterEditObjectState();
            ShowDirectionBar(_endDragBar, _startDragBar);
            TopRope();
        }

        private void EnterEditObjectState()
        {
            EnterEditEvent?.Invoke(this);
        }

        public void EditEnd(Vector2 grid)
        {
            // The bar is snapped from its current position; the grid argument plays no part.
            LocateBar(_currentBar.transform);
            HideDirectionBar();
        }

        public void MoveToGrid(Vector2 grid)
        {
            // Example: grid (3, 2) with a half cell of (0.5, 0.5) gives a target of (3.5, 2.5).
            var targetPos = (Vector3) (grid + _gridOffset);
            // Only x and y are compared, so a move within the same cell does nothing, whatever the
            // z depth.
            if ((Vector2) _currentBar.position == (Vector2) targetPos)
                return;
            // Each bar is checked against the opposite bar, which stays fixed during the drag.
            if (_currentBar == _endBar && !CheckEndBarCanMoveTo(targetPos))
                return;
            if (_currentBar == _startBar && !CheckStartBarCanMoveTo(targetPos))
                return;
            // The bar keeps its own depth; only x and y change.
            targetPos.z = _currentBar.position.z;
            _currentBar.position = targetPos;
            // Segments, preview cells and arrows are all rebuilt from the new bar position.
            CreateSegmentLine();
            DrawLocation();
            UpdateDirectionBar();
        }

        private void ShowDirectionBar(EditMoveBarDrag pressedBar, EditMoveBarDrag otherBar)
        {
            pressedBar.SetVisible(true);
            otherBar.SetVisible(true);
            // The other bar stays visible but shows no arrows, so only the pressed bar can be
            // steered.
            otherBar.UpdateDirection(EditDirection.None);
            UpdateDirectionBar();
        }

        private bool CheckStartBarCanMoveTo(Vector2 grid)
        {
            // The start bar must stay to the right side's left: width is end x minus candidate x,
            // rounded up, and height is the unsigned gap. Example: end at (10.5, 2.5) and
            // candidate (4.5, 5.5) give width 6 and height 3; with a 30 degree angle, 3/6 = 0.5 is
            // within tan 30 ≈ 0.577, so the move is allowed.
            var width = Mathf.Ceil(_endBar.position.x - grid.x);
            var height = Mathf.Ceil(Mathf.Abs(_endBar.position.y - grid.y));
            if (width > _ropeSettings.MaxWidth)
                return false;
            if (width < _ropeSettings.MinWidth)
                return false;
            if (height > _ropeSettings.MaxHeight)
                return false;
            return height / width <= Mathf.Tan(_ropeSettings.Angle * Mathf.Deg2Rad);
        }

        private bool CheckEndBarCanMoveTo(Vector2 grid)
        {
            // Mirror of the start check, measuring width from the start bar to the candidate.
            var width = Mathf.Ceil(grid.x - _startBar.position.x);
            var height = Mathf.Ceil(Mathf.Abs(grid.y - _startBar.position.y));
            if (width > _ropeSettings.MaxWidth)
                return false;
            if (width < _ropeSettings.MinWidth)
                return false;
            if (height > _ropeSettings.MaxHeight)
                return false;
            return height / width <= Mathf.Tan(_ropeSettings.Angle * Mathf.Deg2Rad);
        }

        private void UpdateDirectionBar()
        {
            // Height is signed here, positive when the end bar is above the start bar; arrows that
            // would break a limit on the next one-cell step are removed from the full set.
            var width = Mathf.CeilToInt(_endBar.position.x - _startBar.position.x);
            var height = Mathf.CeilToInt(_endBar.position.y - _startBar.position.y);
            var direction = EditDirection.Left | EditDirection.Up | EditDirection.Right | EditDirection.Down;
            // At maximum width the edited bar may not move outward; at minimum width it may not
            // move inward.
            if (width == _ropeSettings.MaxWidth)
            {
                if (_currentBar == _startBar)
                    direction &= ~EditDirection.Left;
                else
                    direction &= ~EditDirection.Right;
            }
            else if (width == _ropeSettings.MinWidth)
            {
                if (_currentBar == _startBar)
                    direction &= ~EditDirection.Right;
                else
                    direction &= ~EditDirection.Left;
            }

            // At +MaxHeight the end is as far above the start as allowed, so the start may not go
            // down and the end may not go up; -MaxHeight mirrors this.
            if (height == _ropeSettings.MaxHeight)
            {
                if (_currentBar == _startBar)
                    direction &= ~EditDirection.Down;
                else
                    direction &= ~EditDirection.Up;
            }
            else if (height == -_ropeSettings.MaxHeight)
            {
                if (_currentBar == _startBar)
                    direction &= ~EditDirection.Up;
                else
                    direction &= ~EditDirection.Down;
            }

            // Blocks steps that would push the slope past the angle. Example: tan 30 ≈ 0.577,
            // width 6 and height 3 give 0.5, but one more row gives 4/6 ≈ 0.667, so the start bar
            // loses Down and Right and the end bar loses Up and Left.
            var t = Mathf.Tan(_ropeSettings.Angle * Mathf.Deg2Rad);
            if (height > 0 && (float) height / width <= t && (height + 1f) / width > t)
            {
                if (_currentBar == _startBar)
                {
                    direction &= ~EditDirection.Down;
                    direction &= ~EditDirection.Right;
                }
                else
                {
                    direction &= ~EditDirection.Up;
                    direction &= ~EditDirection.Left;
                }
            }
            else if (height < 0 && (float) -height / width <= t && (-height + 1f) / width > t)
            {
                if (_currentBar == _startBar)
                {
                    direction &= ~EditDirection.Up;
                    direction &= ~EditDirection.Right;
                }
                else
                {
                    direction &= ~EditDirection.Down;
                    direction &= ~EditDirection.Left;
                }
            }

            // Only the edited bar's arrows are refreshed.
            if (_currentBar == _startBar)
                _startDragBar.UpdateDirection(direction);
            else
                _endDragBar.UpdateDirection(direction);
        }

        private void HideDirectionBar()
        {
            _startDragBar.SetVisible(false);
            _endDragBar.SetVisible(false);
        }

        public override void Destroy()
        {
            base.Destroy();
            // Unity's overloaded bool check skips unsubscribing from handlers that were never
            // found or are already destroyed.
            if (_startBarLongPress)
                _startBarLongPress.LongPressEvent -= OnLongPressStart;
            if (_endBarLongPress)
                _endBarLongPress.LongPressEvent -= OnLongPressEnd;
            EnterEditEvent = null;
        }

        /// <summary>
        /// Copies x and y of the saved points into the bars' local positions, keeping each bar's z.
        /// </summary>
        private void UpdatePosition()
        {
            var pos = _startBar.localPosition;
            pos.x = _ropeData.StartPoint.x;
            pos.y = _ropeData.StartPoint.y;
            _startBar.localPosition = pos;
            pos = _endBar.localPosition;
            pos.x = _ropeData.EndPoint.x;
            pos.y = _ropeData.EndPoint.y;
            _endBar.localPosition = pos;
        }

        /// <summary>
        /// Previews the cells on the straight grid path between the bars: red where another object
        /// on this layer already sits, blue where the cell is free.
        /// </summary>
        private void DrawLocation()
        {
            var locations = new List<Vector2>();
            var start = _gameApplication.AppStage.GetRefGridPointByWorldPosition(_startBar.position);
            var end = _gameApplication.AppStage.GetRefGridPointByWorldPosition(_endBar.position);
            RenderUtil.LinePath(start, end, ref locations);
            _gizmosPreLocate.Clear();
            _locationDatas.Clear();
            foreach (var location in locations)
            {
                var data = new LocationRenderData
                {
                    Point = location,
                    RenderColor = _gameApplication.ObjectHolder.HasObjectAtRefGrid(location, GetLayerIndex(), this)
                        ? Color.red
                        : Color.blue
                };
                _locationDatas.Add(data);
            }

            _gizmosPreLocate.DrawLocation(_locationDatas);
        }

        /// <summary>
        /// Order matters: the bar is snapped and segments rebuilt before the local points are
        /// saved, the location is recorded before overlapping objects are removed, and the physics
        /// rope is rebuilt from the saved points last.
        /// </summary>
        private void LocateBar(Transform bar)
        {
            bar.position = _gameApplication.AppStage.GetGridPositionAtPosition(bar.position);
            CreateSegmentLine();
            _ropeData.StartPoint = _startBar.transform.localPosition;
            _ropeData.EndPoint = _endBar.transform.localPosition;
            _gizmosPreLocate.Clear();
            EditAction.UpdateLocation(this);
            RemoveOccupiedGrids();
            DownRope();
            _physicsItemRope.Generate(_ropeData.StartPoint, _ropeData.EndPoint);
        }

        /// <summary>
        /// The rope is taken out of the covering list so only other objects on its cells are
        /// removed.
        /// </summary>
        private void RemoveOccupiedGrids()
        {
            var coverObject = _gameApplication.ObjectHolder.GetCoverObjects(_objectData.LocationPoints,
                GetLayerIndex());
            if (coverObject.Contains(this) || coverObject.Count == 0)
                coverObject.Remove(this);
            EditAction.RemoveObjects(coverObject);
        }

        private void TopRope()
        {
            var pos = _container.transform.position;
            // A z of -1 brings the rope in front while a bar is edited; DownRope restores the
            // saved position.
            pos.z = -1;
            _container.transform.position = pos;
        }

        private void DownRope()
        {
            SetPosition(_objectData.Position);
        }

        private void ClearList()
        {
            foreach (var item in _segmentList)
            {
                // Clones are destroyed at once rather than at the end of the frame, so the scene
                // matches the empty list before new clones are made.
                UnityEngine.Object.DestroyImmediate(item.gameObject);
            }

            _segmentList.Clear();
        }

        protected override void CalculateLocationList()
        {
            // The cells from start bar to end bar, truncated to integers, become the object's
            // occupied location points.
            var start = _gameApplication.AppStage.GetRefGridPointByWorldPosition(_startBar.position);
            var end = _gameApplication.AppStage.GetRefGridPointByWorldPosition(_endBar.position);
            RenderUtil.LinePath((int) start.x, (int) start.y, (int) end.x, (int) end.y,
                ref _objectData.LocationPoints);
        }

        protected override void OnLifted()
        {
            base.OnLifted();
            // While the whole rope is lifted, both bars show but offer no arrows.
            _startDragBar.SetVisible(true);
            _startDragBar.UpdateDirection(EditDirection.None);
            _endDragBar.SetVisible(true);
            _endDragBar.UpdateDirection(EditDirection.None);
        }

        protected override void OnLocated()
        {
            base.OnLocated();
            // The bars' components are only looked up in EnterEditState, so they may still be null
            // here.
            if (_startDragBar)
            {
                _startDragBar.SetVisible(false);
                _startBarLongPress.enabled = true;
            }

            if (_endDragBar)
            {
                _endDragBar.SetVisible(false);
                _endBarLongPress.enabled = true;
            }
        }

        /// <summary>
        /// The template segment is moved onto the start bar, then clones are stepped along the bar
        /// line until the path passes the length minus 0.06. Example: length 3 with spacing 0.56
        /// stops at 2.94, giving six clones, the last at 3.36. When the bars coincide, the length
        /// is negative and no clones are made; the spacing is at least 0.06, so the loop always
        /// ends.
        /// </summary>
        private void CreateSegmentLine()
        {
            ClearList();
            var pos = _startBar.transform.position;
            pos.z = _ropeSegment.transform.position.z;
            _ropeSegment.transform.position = pos;
            var p = _startBar.transform.position;
            var vec = _endBar.transform.position - _startBar.transform.position;
            var dir = vec.normalized;
            var length = vec.magnitude - 0.06f;
            while ((p - _startBar.transform.position).magnitude < length)
            {
                p += dir * _segmentSpacing;
                var item = UnityEngine.Object.Instantiate(_ropeSegment);
                item.transform.SetParent(_ropeSegment.parent, false);
                // Each clone keeps its own depth; only x and y follow the path.
                p.z = item.transform.position.z;
                item.transform.position = p;
                _segmentList.Add(item);
            }
        }

        protected override void EnterEditPlayState()
        {
            base.EnterEditPlayState();
            // Bar long presses are switched off while the level is test-played from the editor.
            _startBarLongPress.enabled = false;
            _endBarLongPress.enabled = false;
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            // In play, the physics rope is rebuilt from the bar transforms with the flag set to
            // true, then enabled.
            _physicsItemRope.Generate(_startBar, _endBar, true);
            _physicsItemRope.enabled = true;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            // The bar components are looked up on each entry into edit state, and the long press
            // handlers are attached here.
            _startBarLongPress = _startBar.GetComponentInChildren<EditLongPress>();
            _endBarLongPress = _endBar.GetComponentInChildren<EditLongPress>();
            _startDragBar = _startBar.GetComponentInChildren<EditMoveBarDrag>();
            _endDragBar = _endBar.GetComponentInChildren<EditMoveBarDrag>();
            _startBarLongPress.LongPressEvent += OnLongPressStart;
            _endBarLongPress.LongPressEvent += OnLongPressEnd;
            _physicsItemRope.enabled = false;
        }

        public void RestoreToEdit()
        {
            // Back in edit, bar editing is switched on again and the rope physics is stopped.
            _startBarLongPress.enabled = true;
            _endBarLongPress.enabled = true;
            _physicsItemRope.enabled = false;
        }

        public void RestoreToPlay()
        {
        }
    }
}
