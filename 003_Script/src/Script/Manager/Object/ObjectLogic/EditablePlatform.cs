/*
 * A platform whose length is edited by dragging its start and end bars. The content must have
 * "start", "end" and "mid" children. The mid template is hidden and cloned once per interior cell.
 * Bar positions come from StartPoint and Length, and the collider centre and size are derived from
 * them. A long press on a bar makes it current and raises EnterEditEvent. MoveToGrid then moves
 * that bar within the configured widths and redraws segments and the red/blue occupancy preview.
 * EditEnd commits the location and removes covered objects.
 */
using System;
using System.Collections.Generic;
using Script.GameEditor.EditorAction;
using Script.GameEditor.EditTool;
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore.Gizmos.Renderer;
using UgcCore.StageCore.StageGizmos;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class EditablePlatform : Platform, IBarEditObject
    {
        private EditablePlatformData _editablePlatformData;

        private List<LocationRenderData> _locationDatas = new List<LocationRenderData>();
        private StageGizmosPreLocate _gizmosPreLocate;


        private Transform _startBar, _endBar;
        private Transform _repeatedItem;
        private EditMoveBarDrag _startMoveBar, _endMoveBar;
        private EditLongPress _startLongPress, _endLongPress;

        private List<Transform> _segmentList = new List<Transform>();

        private Transform _currentBar;

        /// <summary>
        /// Half the stage grid width: added to the target x in MoveToGrid and used there as the
        /// allowed vertical difference.
        /// </summary>
        private float _gridOffset;

        private PhysicsEditablePlatformSettings _config;

        public event Action<IBarEditObject> EnterEditEvent;

        public EditablePlatform(EditablePlatformData objectData) : base(objectData)
        {
            _gizmosPreLocate = _gameApplication.AppStage.GetGizmos<StageGizmosPreLocate>();
            _gridOffset = _gameApplication.AppStage.GetStageConfig().HalfGridSize.x;
        }

        protected override void InitContainer()
        {
            base.InitContainer();

            _editablePlatformData = _objectData as EditablePlatformData;
            
            _config = GetConfigData<PhysicsEditablePlatformSettings>();
        }

        protected override void ContentUpdated()
        {
            // Find returns null if a child is missing, and the lines that follow dereference all
            // three.
            _startBar = _content.transform.Find("start");
            _endBar = _content.transform.Find("end");
            _repeatedItem = _content.transform.Find("mid");
            _repeatedItem.gameObject.SetActive(false);
            // Order matters: bars are placed first, segments are cloned from the start bar's world
            // position, collider data is resized, and base.ContentUpdated runs last with that data
            // in place.
            UpdatePosition();

            CreateMidBlock();
            UpdateSize();
            base.ContentUpdated();
        }


        private void OnEndLongPress(EditLongPress obj)
        {
            _currentBar = _endBar;
            EnterEditObjectState();
            ShowDirectionBar(_endMoveBar, _startMoveBar);
            // Raises the container to z -1 while editing; Down in LocateBar restores the position
            // from data.
            Top();
        }

        private void OnStartLongPress(EditLongPress obj)
        {
            _currentBar = _startBar;
            EnterEditObjectState();
            ShowDirectionBar(_startMoveBar, _endMoveBar);
            Top();
        }


        private void ShowDirectionBar(EditMoveBarDrag pressedBar, EditMoveBarDrag otherBar)
        {
            pressedBar.SetVisible(true);
            otherBar.SetVisible(true);
            // The other bar shows no arrows; UpdateDirectionBar then sets the arrows only on the
            // current bar.
            otherBar.UpdateDirection(EditDirection.None);
            UpdateDirectionBar();
        }


        private void EnterEditObjectState()
        {
            EnterEditEvent?.Invoke(this);
        }


        private void UpdateSize()
        {
            var colliderCenter = _editablePlatformData.ColliderCenter;
            // The centre is the midpoint of the bars: start 0 and end 4 give centre x 2.
            colliderCenter.x = _startBar.localPosition.x + (_endBar.localPosition.x - _startBar.localPosition.x) * 0.5f;
            _editablePlatformData.ColliderCenter = colliderCenter;

            var colliderSize = _editablePlatformData.ColliderSize;
            // Length counts steps between the bars, so the collider spans Length + 1 cells: Length
            // 4 gives width 5.
            colliderSize.x = _editablePlatformData.Length + 1;
            _editablePlatformData.ColliderSize = colliderSize;
        }


        private void DrawLocation()
        {
            var startGridLocation =
                _gameApplication.AppStage.GetRefGridPointByWorldPosition(_startBar.position);
            var endGridLocation = _gameApplication.AppStage.GetRefGridPointByWorldPosition(_endBar.position);
            _gizmosPreLocate.Clear();
            _locationDatas.Clear();
            // Inclusive on both ends: start x 2 and end x 5 give cells 2 to 5. A cell is red when
            // another object on this layer occupies it (this platform excluded), and blue
            // otherwise.
            for (var i = 0; i <= endGridLocation.x - startGridLocation.x; i++)
            {
                var pos = new Vector2(startGridLocation.x + i, startGridLocation.y);

                var locationData = new LocationRenderData
                {
                    Point = new Vector2(startGridLocation.x + i, startGridLocation.y),
                    RenderColor = _gameApplication.ObjectHolder.HasObjectAtRefGrid(pos, GetLayerIndex(),
                        new CoreObject[] { this })
                        ? Color.red
                        : Color.blue
                };
                _locationDatas.Add(locationData);
            }

            _gizmosPreLocate.DrawLocation(_locationDatas);
        }


        private void LocateBar()
        {
            // Commit order: store the start, clear the preview, update the location through
            // EditAction, resize collider data, remove covered objects, restore the container from
            // data, rebuild the collider, then OnLocated hides the move bars.
            _editablePlatformData.StartPoint = _startBar.transform.localPosition;
            _gizmosPreLocate.Clear();

            EditAction.UpdateLocation(this);
            UpdateSize();
            RemoveOccupiedGrids();
            Down();
            UpdateCollider();
            OnLocated();
        }


        protected override void CalculateLocationList()
        {
            _objectData.LocationPoints.Clear();

            var startBarPosition = _startBar.transform.position;
            var startBarGrid = _gameApplication.AppStage.GetRefGridPointByWorldPosition(startBarPosition);
            // Length + 1 cells along the start bar's row: Length 3 starting at cell (10,2) gives x
            // 10 to 13 at y 2.
            for (int i = 0; i < _editablePlatformData.Length + 1; i++)
            {
                _objectData.LocationPoints.Add(new Vector2(startBarGrid.x + i, startBarGrid.y));
            }
        }


        private void RemoveOccupiedGrids()
        {
            var coreObjects = _gameApplication.ObjectHolder.GetCoverObjects(_objectData.LocationPoints,
                GetLayerIndex());
            // Takes this platform out of the covered list, so only other objects are handed to
            // EditAction.RemoveObjects.
            if (coreObjects.Contains(this) || coreObjects.Count == 0)
            {
                coreObjects.Remove(this);
            }

            EditAction.RemoveObjects(coreObjects);
        }


        private void Top()
        {
            var position = _container.transform.position;
            position.z = -1;
            _container.transform.position = position;
        }

        private void Down()
        {
            SetPosition(_objectData.Position);
        }

        private void ClearList()
        {
            foreach (var item in _segmentList)
            {
                GameObject.DestroyImmediate(item.gameObject);
            }

            _segmentList.Clear();
        }

        private void CreateMidBlock()
        {
            // There is one segment per interior cell, that is Length - 1 of them: Length 4 gives
            // 3, and Length 1 gives none. When the count already matches, the rebuild is skipped.
            if (_editablePlatformData.Length == (_segmentList.Count + 1))
            {
                return;
            }

            var startPosition = _startBar.position;

            var gridLength = _gameApplication.AppStage.GetStageConfig().SideLength;
            ClearList();
            for (var i = 1; i < _editablePlatformData.Length; i++)
            {
                var segment = GameObject.Instantiate(_repeatedItem);
                var childPosition = _repeatedItem.transform.position;
                segment.gameObject.SetActive(true);
                segment.SetParent(_content.transform, false);
                // Each clone keeps the template's y and z and sits side length × i to the right of
                // the start bar.
                childPosition.x = startPosition.x + gridLength * i;
                segment.transform.position = childPosition;

                _segmentList.Add(segment);
            }
        }


        private void UpdatePosition()
        {
            var localPosition = _startBar.localPosition;
            localPosition.x = _editablePlatformData.StartPoint.x;
            _startBar.localPosition = localPosition;

            localPosition = _endBar.localPosition;
            // The end bar sits Length local units after the start: StartPoint.x -2 and Length 3
            // put it at 1.
            localPosition.x = _editablePlatformData.StartPoint.x + _editablePlatformData.Length;
            _endBar.localPosition = localPosition;
        }


        protected override void OnLifted()
        {
            base.OnLifted();
            _startMoveBar.SetVisible(true);
            _startMoveBar.UpdateDirection(EditDirection.None);
            _endMoveBar.SetVisible(true);
            _endMoveBar.UpdateDirection(EditDirection.None);
        }

        protected override void OnLocated()
        {
            base.OnLocated();

            // The move bars are found only in EnterEditState, so they may still be unset when
            // OnLocated runs.
            if (_startMoveBar)
            {
                _startMoveBar.SetVisible(false);
                _startLongPress.enabled = true;
            }

            if (_endMoveBar)
            {
                _endMoveBar.SetVisible(false);
                _endLongPress.enabled = true;
            }
        }


        protected override void EnterEditState()
        {
            base.EnterEditState();
            _startMoveBar = _startBar.GetComponentInChildren<EditMoveBarDrag>();
            _endMoveBar = _endBar.GetComponentInChildren<EditMoveBarDrag>();
            _startLongPress = _startBar.GetComponentInChildren<EditLongPress>();
            _endLongPress = _endBar.GetComponentInChildren<EditLongPress>();
            _startLongPress.LongPressEvent += OnStartLongPress;
            _endLongPress.LongPressEvent += OnEndLongPress;
        }


        protected override void EnterEditPlayState()
        {
            base.EnterEditPlayState();
            // Long presses stay off during edit-play until RestoreToEdit or OnLocated turns them
            // back on.
            _startLongPress.enabled = false;
            _endLongPress.enabled = false;
        }

        public override void RestoreToEdit()
        {
            base.RestoreToEdit();
            _startLongPress.enabled = true;
            _endLongPress.enabled = true;
        }

        public override void Destroy()
        {
            base.Destroy();
            EnterEditEvent = null;
        }


        public void EditEnd(Vector2 grid)
        {
            // Commits the bar edit through LocateBar, then hides both move bars.
            LocateBar();
            HideDirectionBar();
        }


        public void MoveToGrid(Vector2 grid)
        {
            var targetPosition = (Vector3)grid;
            targetPosition.x += _gridOffset;

            var currentPosition = _gameApplication.AppStage.GetGridPositionAtPosition(_currentBar.position);
            // Moves to the bar's current cell are ignored, and so are moves more than _gridOffset
            // away vertically, so a bar only slides along its row.
            if ((Vector2)currentPosition == (Vector2)targetPosition)
            {
                return;
            }

            if (Mathf.Abs(currentPosition.y - targetPosition.y) > _gridOffset)
            {
                return;
            }

            if (_currentBar == _endBar)
            {
                if (!CheckEndBarCanMoveTo(targetPosition))
                {
                    return;
                }
            }

            if (_currentBar == _startBar)
            {
                if (!CheckStartBarCanMoveTo(targetPosition))
                {
                    return;
                }
            }


            // Only x comes from the target; the bar keeps its own y and z.
            targetPosition.y = _currentBar.position.y;
            targetPosition.z = _currentBar.position.z;
            _currentBar.position = targetPosition;


            _editablePlatformData.StartPoint = _startBar.transform.localPosition;
            // Length uses truncated world x values: start 2.5 and end 6.5 give |2 - 6| = 4.
            _editablePlatformData.Length = Mathf.Abs((int)_startBar.position.x - (int)_endBar.position.x);


            CreateMidBlock();
            DrawLocation();
            UpdateDirectionBar();
        }


        private void HideDirectionBar()
        {
            _startMoveBar.SetVisible(false);
            _endMoveBar.SetVisible(false);
        }


        private bool CheckStartBarCanMoveTo(Vector2 grid)
        {
            // The width is rounded up and must lie between MinWidth and MaxWidth: end 6.5 and
            // target 2.5 give width 4.
            var width = Mathf.Ceil(_endBar.position.x - grid.x);

            if (width > _config.MaxWidth)
            {
                return false;
            }

            if (width < _config.MinWidth)
            {
                return false;
            }

            return true;
        }


        private bool CheckEndBarCanMoveTo(Vector2 grid)
        {
            var width = Mathf.Ceil(grid.x - _startBar.position.x);
            if (width > _config.MaxWidth)
            {
                return false;
            }

            if (width < _config.MinWidth)
            {
                return false;
            }

            return true;
        }

        private void UpdateDirectionBar()
        {
            // Both arrows are on by default. At MaxWidth the outward arrow is removed (Left for
            // start, Right for end); at MinWidth the inward one is removed.
            var direction = EditDirection.Left | EditDirection.Right;
            int targetBarSpaceWidth = (int)Mathf.Ceil(_endBar.position.x - _startBar.position.x);
            if (targetBarSpaceWidth == _config.MaxWidth)
            {
                if (_currentBar == _startBar)
                {
                    direction &= ~EditDirection.Left;
                }
                else
                {
                    direction &= ~EditDirection.Right;
                }
            }
            else if (targetBarSpaceWidth == _config.MinWidth)
            {
                if (_currentBar == _startBar)
                {
                    direction &= ~EditDirection.Right;
                }
                else
                {
                    direction &= ~EditDirection.Left;
                }
            }

            if (_currentBar == _startBar)
            {
                _startMoveBar.UpdateDirection(direction);
            }
            else
            {
                _endMoveBar.UpdateDirection(direction);
            }
        }
    }
}
