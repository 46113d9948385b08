/*
 * Builds a resizable rectangular wall from a nine-piece prefab. The four corner children are moved
 * into place, and clones of the hidden edge and centre children fill the span between them,
 * according to the Row, Column and StartPoint stored in StretchableWallData. In edit state each
 * corner carries a drag bar. A long press on one makes it the current bar, raises EnterEditEvent
 * and shows all bars. MoveToGrid then resizes the rectangle by moving only that corner against the
 * fixed opposite one. Each accepted move rewrites the data, rebuilds the pieces and recomputes the
 * collider, and EditEnd commits the new location and removes objects the wall now covers.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Script.GameEditor.EditorAction;
using Script.GameEditor.EditTool;
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class StretchableWall : Platform, IBarEditObject
    {
        /// <summary>
        /// Raised from OnStartDrag with this wall when a corner bar is long-pressed, before the
        /// bars are shown.
        /// </summary>
        public event Action<IBarEditObject> EnterEditEvent;

        /// <summary>
        /// Long-press components of the four corner bars, subscribed to OnStartDrag in
        /// EnterEditState and unsubscribed in Destroy; enabled while editing, disabled in edit-play
        /// state.
        /// </summary>
        private List<EditLongPress> _longPressList;


        /// <summary>
        /// The four corner bars in the order left-top, left-bottom, right-bottom, right-top; null
        /// until EnterEditState and again after Destroy, which is why OnLocated checks for null.
        /// </summary>
        private List<EditMoveBarDrag> _editMoveBarList;

        /// <summary>
        /// Clones made by the last UpdatePosition; each rebuild destroys and clears them first, so
        /// pieces from an earlier size never remain.
        /// </summary>
        List<Transform> _subBlockList = new List<Transform>();

        private Transform _center;
        /// <summary>
        /// Template children keyed by (i, j) from their names sub_ij, where i picks left, centre or
        /// right and j picks bottom, middle or top, as the corner lookups below show.
        /// </summary>
        private Dictionary<Vector2, Transform> _originalSubBlockDictionary;

        private StretchableWallData _stretchableWallData;

        /// <summary>
        /// The bar being dragged; MoveToGrid and UpdateBarDirection compare it by reference with
        /// the four corner bars to choose which corner to move.
        /// </summary>
        private EditMoveBarDrag _currentBar;
        private EditMoveBarDrag _leftBottomBar;
        private EditMoveBarDrag _leftTopBar;
        private EditMoveBarDrag _rightBottomBar;
        private EditMoveBarDrag _rightTopBar;

        private Transform _leftBottom;
        private Transform _leftTop;
        private Transform _rightBottom;
        private Transform _rightTop;

        /// <summary>
        /// Half a grid cell from the stage config; doubled, it is the step between pieces, and
        /// added to a grid point in MoveToGrid it gives that cell's centre.
        /// </summary>
        private Vector2 _offset;
        private PhysicsStretchableWallSettings _config;

        //碰撞体的偏移是一样的
        private Vector2 _colliderOffset;

        /// <summary>
        /// The collider offset is read once from the initial data, so UpdateColliderSize keeps that
        /// vertical offset even after it overwrites ColliderCenter.
        /// </summary>
        public StretchableWall(StretchableWallData objectData) : base(objectData)
        {
            _stretchableWallData = objectData;
            _offset = _gameApplication.AppStage.GetStageConfig().HalfGridSize;
            _config = GetConfigData<PhysicsStretchableWallSettings>();
            _colliderOffset = objectData.ColliderCenter;
        }

        /// <summary>
        /// Order matters: templates must be parsed before UpdatePosition clones them, and corners
        /// must be placed before UpdateColliderSize reads the left-top corner.
        /// </summary>
        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            ParseOriginalSubBlock();
            UpdatePosition();
            UpdateColliderSize();
        }

        /// <summary>
        /// Looks up the nine children sub_00 to sub_22; the edge and centre ones must exist because
        /// SetActive is called through them. Those five are hidden and serve only as sources for
        /// clones, while the four corners stay visible and are moved in place.
        /// </summary>
        private void ParseOriginalSubBlock()
        {
            _originalSubBlockDictionary = new Dictionary<Vector2, Transform>();
            for (var i = 0; i < 3; i++)
            {
                for (var j = 0; j < 3; j++)
                {
                    var key = new Vector2(i, j);
                    var value = _content.transform.Find("sub_" + i + j);
                    _originalSubBlockDictionary.Add(key, value);
                }
            }

            _originalSubBlockDictionary[new Vector2(1, 0)].gameObject.SetActive(false);
            _originalSubBlockDictionary[new Vector2(0, 1)].gameObject.SetActive(false);
            _originalSubBlockDictionary[new Vector2(1, 2)].gameObject.SetActive(false);
            _originalSubBlockDictionary[new Vector2(2, 1)].gameObject.SetActive(false);

            _center = _originalSubBlockDictionary[new Vector2(1, 1)];
            _center.gameObject.SetActive(false);

            _leftBottom = _originalSubBlockDictionary[new Vector2(0, 0)];
            _leftTop = _originalSubBlockDictionary[new Vector2(0, 2)];
            _rightBottom = _originalSubBlockDictionary[new Vector2(2, 0)];
            _rightTop = _originalSubBlockDictionary[new Vector2(2, 2)];
        }

        /// <summary>
        /// Each corner child is expected to hold an edit_move_bar child carrying an
        /// EditMoveBarDrag.
        /// </summary>
        private EditMoveBarDrag GetDragBar(Transform subBlock) =>
            subBlock.Find("edit_move_bar").GetComponent<EditMoveBarDrag>();

        /// <summary>
        /// After placement the bars are hidden and long presses are re-enabled so a corner can be
        /// grabbed again; if EnterEditState has not run yet, nothing is done.
        /// </summary>
        protected override void OnLocated()
        {
            base.OnLocated();
            if (_editMoveBarList == null) return;
            foreach (var item in _editMoveBarList)
            {
                item.SetVisible(false);
            }

            foreach (var item in _longPressList)
            {
                item.enabled = true;
            }
        }

        /// <summary>
        /// The long-press component sits on the same GameObject as its bar, so that bar becomes
        /// current; all bars are shown, and only the current one gets directions, derived from the
        /// size limits.
        /// </summary>
        private void OnStartDrag(EditLongPress obj)
        {
            _currentBar = obj.GetComponent<EditMoveBarDrag>();
            EnterEditEvent?.Invoke(this);

            foreach (var bar in _editMoveBarList)
            {
                bar.SetVisible(true);
                if (_currentBar != bar)
                {
                    bar.UpdateDirection(EditDirection.None);
                }
            }

            UpdateBarDirection();
        }

        /// <summary>
        /// Unsubscribes every long press so the corner components stop calling back into this wall,
        /// then drops both lists.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
            if (_longPressList != null)
            {
                foreach (var item in _longPressList)
                {
                    item.LongPressEvent -= OnStartDrag;
                }

                _longPressList = null;
            }

            _editMoveBarList = null;
        }

        /// <summary>
        /// Rebuilds the wall from StartPoint, Row and Column: centre clones fill every (j, i) with
        /// 1 ≤ i &lt; Row and 1 ≤ j &lt; Column, side clones are added per inner row and top and
        /// bottom clones per inner column, then the corners are moved. For Row 3 and Column 4 that
        /// is 6 centre clones, 2 + 2 side clones and 3 + 3 top and bottom clones.
        /// </summary>
        private void UpdatePosition()
        {
            foreach (var item in _subBlockList)
            {
                // DestroyImmediate removes old clones at once instead of at the end of the frame,
                // so they are gone before new ones are created under the same parent.
                UnityEngine.Object.DestroyImmediate(item.gameObject);
            }

            _subBlockList.Clear();
            // Full width and height in local units, Column or Row cells of twice the half-grid
            // size; with a half size of 0.5 and Column 4, maxX is 4.
            var maxX = _stretchableWallData.Column * _offset.x * 2;
            var maxY = _stretchableWallData.Row * _offset.y * 2;

            for (var i = 1; i < _stretchableWallData.Row; i++)
            {
                for (var j = 1; j < _stretchableWallData.Column; j++)
                {
                    var subBlock = UnityEngine.Object.Instantiate(_center);
                    subBlock.gameObject.SetActive(true);
                    // Parented without keeping world position, so the local position set next is
                    // in the same space as the corners.
                    subBlock.SetParent(_center.parent, false);
                    var pos = new Vector2(j, i);
                    pos.Scale(_offset * 2);
                    subBlock.localPosition = _stretchableWallData.StartPoint + pos;
                    _subBlockList.Add(subBlock);
                }
            }

            for (var i = 1; i < _stretchableWallData.Row; i++)
            {
                var left = UnityEngine.Object.Instantiate(_originalSubBlockDictionary[new Vector2(0, 1)]);
                left.gameObject.SetActive(true);
                left.SetParent(_center.parent, false);
                var leftStart = new Vector2(0f, i);
                leftStart.Scale(_offset * 2);
                left.localPosition = _stretchableWallData.StartPoint + leftStart;

                var right = UnityEngine.Object.Instantiate(_originalSubBlockDictionary[new Vector2(2, 1)]);
                right.gameObject.SetActive(true);
                right.SetParent(_center.parent, false);
                var rightStart = new Vector2(maxX, i);
                rightStart.Scale(_offset * 2);
                right.localPosition = _stretchableWallData.StartPoint + rightStart;

                _subBlockList.Add(left);
                _subBlockList.Add(right);
            }

            for (var i = 1; i < _stretchableWallData.Column; i++)
            {
                var topSubBlock = UnityEngine.Object.Instantiate(_originalSubBlockDictionary[new Vector2(1, 2)]);
                topSubBlock.gameObject.SetActive(true);
                topSubBlock.SetParent(_center.parent, false);
                var topStart = new Vector2(i, maxY);
                topStart.Scale(_offset * 2);
                topSubBlock.localPosition = _stretchableWallData.StartPoint + topStart;

                var bottomSubBlock = UnityEngine.Object.Instantiate(_originalSubBlockDictionary[new Vector2(1, 0)]);
                bottomSubBlock.gameObject.SetActive(true);
                bottomSubBlock.SetParent(_center.parent, false);
                var bottomStart = new Vector2(i, 0f);
                bottomStart.Scale(_offset * 2);
                bottomSubBlock.localPosition = _stretchableWallData.StartPoint + bottomStart;
                _subBlockList.Add(topSubBlock);
                _subBlockList.Add(bottomSubBlock);
            }

            // Corners are placed last from StartPoint and the full size, so after a drag all four
            // snap back into one consistent rectangle.
            _leftBottom.transform.localPosition = _stretchableWallData.StartPoint;
            _leftTop.transform.localPosition = _stretchableWallData.StartPoint + new Vector2(0, maxY);
            _rightTop.transform.localPosition = _stretchableWallData.StartPoint + new Vector2(maxX, maxY);
            _rightBottom.transform.localPosition = _stretchableWallData.StartPoint + new Vector2(maxX, 0);
        }

        /// <summary>
        /// Records the occupied grid points as a (Row + 1) × (Column + 1) block starting at the
        /// grid point under the left-bottom corner's world position; Row 2 and Column 3 give 12
        /// points, rows outer and columns inner.
        /// </summary>
        protected override void CalculateLocationList()
        {
            _objectData.LocationPoints.Clear();
            var leftBottomPosition = _leftBottom.transform.position;
            var leftBottomGrid = _gameApplication.AppStage.GetRefGridPointByWorldPosition(leftBottomPosition);
            for (var i = 0; i < _stretchableWallData.Row + 1; i++)
            {
                for (var j = 0; j < _stretchableWallData.Column + 1; j++)
                {
                    _objectData.LocationPoints.Add(new Vector2(leftBottomGrid.x + j, leftBottomGrid.y + i));
                }
            }
        }

        /// <summary>
        /// Ends a resize: hides the bars, has EditAction update this object's location, then
        /// removes whatever else lies on its grid points.
        /// </summary>
        public void EditEnd(Vector2 grid)
        {
            foreach (var item in _editMoveBarList)
            {
                item.SetVisible(false);
            }

            EditAction.UpdateLocation(this);
            RemoveOccupiedGrids();
        }

        /// <summary>
        /// Moves only the current bar's corner to the centre of the given cell, after checking the
        /// rectangle it would span with the fixed opposite corner. A rejected size returns before
        /// anything changes. Otherwise Column and Row are re-derived from world distances rounded
        /// up, and the pieces and collider are rebuilt.
        /// </summary>
        public void MoveToGrid(Vector2 grid)
        {
            // Grid (3, 2) with a half size of (0.5, 0.5) becomes the cell centre (3.5, 2.5), where
            // corners sit.
            var offset = grid + _offset;

            if (_currentBar == _leftTopBar)
            {
                if (!CheckDistance(offset.x, _rightBottom.position.x, _rightBottom.position.y, offset.y))
                    return;

                var leftTopPosition = new Vector3(offset.x, offset.y, _leftTop.position.z);
                _leftTop.position = leftTopPosition;

                // StartPoint is the left-bottom corner; moving the left-top corner shifts only the
                // left side, so only its x follows.
                _stretchableWallData.StartPoint.x = _leftTop.localPosition.x;
                _stretchableWallData.Column = Mathf.CeilToInt(_rightTop.position.x - _leftTop.position.x);
                _stretchableWallData.Row = Mathf.CeilToInt(_leftTop.position.y - _leftBottom.position.y);
            }
            else if (_currentBar == _rightBottomBar)
            {
                if (!CheckDistance(_leftTop.position.x, offset.x, offset.y, _leftTop.position.y))
                    return;

                var rightBottomPosition = new Vector3(offset.x, offset.y, _rightBottom.position.z);
                _rightBottom.position = rightBottomPosition;

                // Moving the right-bottom corner shifts only the bottom side, so only StartPoint.y
                // changes.
                _stretchableWallData.StartPoint.y = _rightBottom.localPosition.y;
                _stretchableWallData.Column = Mathf.CeilToInt(_rightBottom.position.x - _leftBottom.position.x);
                _stretchableWallData.Row = Mathf.CeilToInt(_rightTop.position.y - _rightBottom.position.y);
            }
            else if (_currentBar == _leftBottomBar)
            {
                if (!CheckDistance(offset.x, _rightTop.position.x, offset.y, _rightTop.position.y))
                    return;

                var leftBottomPosition = new Vector3(offset.x, offset.y, _leftBottom.position.z);
                _leftBottom.position = leftBottomPosition;

                // The left-bottom corner is the start point itself, so both coordinates follow.
                _stretchableWallData.StartPoint = _leftBottom.localPosition;
                _stretchableWallData.Column = Mathf.CeilToInt(_rightBottom.position.x - _leftBottom.position.x);
                _stretchableWallData.Row = Mathf.CeilToInt(_leftTop.position.y - _leftBottom.position.y);
            }
            else if (_currentBar == _rightTopBar)
            {
                if (!CheckDistance(_leftBottom.position.x, offset.x, _leftBottom.position.y, offset.y))
                    return;

                var rightTopPosition = new Vector3(offset.x, offset.y, _rightTop.position.z);
                _rightTop.position = rightTopPosition;

                // The right-top corner does not touch the start point; only the size changes.
                _stretchableWallData.Column = Mathf.CeilToInt(_rightTop.position.x - _leftTop.position.x);
                _stretchableWallData.Row = Mathf.CeilToInt(_rightTop.position.y - _rightBottom.position.y);
            }

            // Directions come from the new size, then UpdatePosition repositions all four corners
            // before the collider reads the left-top one.
            UpdateBarDirection();
            UpdatePosition();
            UpdateColliderSize();
        }

        /// <summary>
        /// Starts from all four directions and removes those that would break a limit. At maximum
        /// width the left bars lose Left and the right bars lose Right, and at minimum width the
        /// reverse; height works the same way with Up and Down. When MinWidth equals MaxWidth only
        /// the maximum branch applies because of the else-if.
        /// </summary>
        private void UpdateBarDirection()
        {
            var all = EditDirection.Left | EditDirection.Up | EditDirection.Right |
                      EditDirection.Down;
            var leftBottomDirection = all;
            var leftTopDirection = all;
            var rightTopDirection = all;
            var rightBottomDirection = all;

            if (_stretchableWallData.Column == _config.MaxWidth)
            {
                leftTopDirection &= ~EditDirection.Left;
                leftBottomDirection &= ~EditDirection.Left;
                rightTopDirection &= ~EditDirection.Right;
                rightBottomDirection &= ~EditDirection.Right;
            }
            else if (_stretchableWallData.Column == _config.MinWidth)
            {
                leftTopDirection &= ~EditDirection.Right;
                leftBottomDirection &= ~EditDirection.Right;
                rightTopDirection &= ~EditDirection.Left;
                rightBottomDirection &= ~EditDirection.Left;
            }

            if (_stretchableWallData.Row == _config.MaxHeight)
            {
                leftTopDirection &= ~EditDirection.Up;
                leftBottomDirection &= ~EditDirection.Down;
                rightTopDirection &= ~EditDirection.Up;
                rightBottomDirection &= ~EditDirection.Down;
            }
            else if (_stretchableWallData.Row == _config.MinHeight)
            {
                leftTopDirection &= ~EditDirection.Down;
                leftBottomDirection &= ~EditDirection.Up;
                rightTopDirection &= ~EditDirection.Down;
                rightBottomDirection &= ~EditDirection.Up;
            }

            if (_currentBar == _leftTopBar)
            {
                _currentBar.UpdateDirection(leftTopDirection);
            }
            else if (_currentBar == _leftBottomBar)
            {
                _currentBar.UpdateDirection(leftBottomDirection);
            }
            else if (_currentBar == _rightTopBar)
            {
                _currentBar.UpdateDirection(rightTopDirection);
            }
            else if (_currentBar == _rightBottomBar)
            {
                _currentBar.UpdateDirection(rightBottomDirection);
            }

            foreach (var item in _editMoveBarList)
            {
                if (item != _currentBar)
                {
                    item.UpdateDirection(EditDirection.None);
                }
            }
        }

        /// <summary>
        /// Rounds both spans up to whole units and accepts them only if they are non-negative and
        /// within the configured limits, bounds included. Start x 1.5 and end x 4.5 give width 3; a
        /// corner dragged past the fixed one makes a span negative, and the move is refused.
        /// </summary>
        private bool CheckDistance(float startX, float endX, float startY, float endY)
        {
            var width = Mathf.CeilToInt(endX - startX);
            var height = Mathf.CeilToInt(endY - startY);

            if (width < 0 || height < 0)
            {
                return false;
            }

            if (width > _config.MaxWidth || width < _config.MinWidth)
            {
                return false;
            }

            if (height > _config.MaxHeight || height < _config.MinHeight)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Centres the collider horizontally on the wall, keeps the stored vertical offset relative
        /// to the left-top corner, and changes only the width. With the left-top corner at local x
        /// 2 and Column 4, centre x is 4 and size x is 5.
        /// </summary>
        private void UpdateColliderSize()
        {
            var center = _stretchableWallData.ColliderCenter;
            center.x = _leftTop.localPosition.x + _stretchableWallData.Column * 0.5f;
            center.y = _colliderOffset.y + _leftTop.localPosition.y;
            _stretchableWallData.ColliderCenter = center;

            var size = _stretchableWallData.ColliderSize;
            size.x = _stretchableWallData.Column + 1;
            _stretchableWallData.ColliderSize = size;

            // The vectors are structs copied out and written back above, so UpdateCollider runs
            // only after both are stored again.
            UpdateCollider();
        }

        /// <summary>
        /// Finds objects on this layer covering the wall's grid points, takes the wall itself out
        /// of that list so it is not removed, and removes the rest through EditAction.
        /// </summary>
        private void RemoveOccupiedGrids()
        {
            var occupiedObj = _gameApplication.ObjectHolder.GetCoverObjects(_objectData.LocationPoints,
                this.GetLayerIndex());
            if (occupiedObj.Contains(this) || occupiedObj.Count == 0)
            {
                occupiedObj.Remove(this);
            }

            EditAction.RemoveObjects(occupiedObj);
        }

        /// <summary>
        /// Fetches each corner's drag bar and subscribes its long-press component to OnStartDrag;
        /// Destroy undoes the subscriptions.
        /// </summary>
        protected override void EnterEditState()
        {
            base.EnterEditState();
            _leftBottomBar = GetDragBar(_leftBottom);
            _leftTopBar = GetDragBar(_leftTop);
            _rightBottomBar = GetDragBar(_rightBottom);
            _rightTopBar = GetDragBar(_rightTop);
            _editMoveBarList = new List<EditMoveBarDrag>
            {
                _leftTopBar, _leftBottomBar, _rightBottomBar, _rightTopBar
            };
            _longPressList = new List<EditLongPress>(_editMoveBarList.Count);
            foreach (var item in _editMoveBarList)
            {
                var longPress = item.GetComponent<EditLongPress>();
                longPress.LongPressEvent += OnStartDrag;
                _longPressList.Add(longPress);
            }
        }

        /// <summary>
        /// Long presses are switched off while playing from the editor, so corners cannot be
        /// grabbed then; RestoreToEdit switches them back on.
        /// </summary>
        protected override void EnterEditPlayState()
        {
            base.EnterEditPlayState();
            foreach (var item in _longPressList)
            {
                item.enabled = false;
            }
        }

        /// <summary>
        /// When the wall is picked up, all bars are shown but none offers a direction until one is
        /// long-pressed.
        /// </summary>
        protected override void OnLifted()
        {
            base.OnLifted();
            foreach (var item in _editMoveBarList)
            {
                item.SetVisible(true);
                item.UpdateDirection(EditDirection.None);
            }
        }

        public override void RestoreToEdit()
        {
            base.RestoreToEdit();
            foreach (var item in _longPressList)
            {
                item.enabled = true;
            }
        }
    }
}
