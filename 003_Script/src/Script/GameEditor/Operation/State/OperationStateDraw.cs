/*
 * Runs the draw tool. On entry or parameter update it builds an IDrawBlock matching the draw mode,
 * and pointer events then create and place new blocks through it or move an existing object
 * through a Drager. OnDown chooses between dragging the hit object and creating a block. A new
 * block is placed at once when the drawer allows it; otherwise it is lifted and placed on a tap or
 * at the end of a drag. _isDrag and _createNew carry that choice into OnTap and the drag phases,
 * and _dragAvailable blocks drags that began outside the stage edit area.
 */
using System;
using Script.GameEditor.EditorAction;
using Script.GameEditor.Operation.Handle;
using Script.GameEditor.Operation.Params;
using Script.GameEditor.Operation.Params.CustomParams;
using Script.Interfaces;
using Script.Manager.Object.ObjectLogic;
using Script.Operation;
using Script.Operation.Params;
using UgcCore.Define;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.GameEditor.Operation.State
{
    public class OperationStateDraw : OperationStateBase
    {
        /// <summary>
        /// Raised with the draw mode and the drawer's current object each time a block is placed,
        /// from OnDown, OnTap or a drag end.
        /// </summary>
        public event Action<BlockDrawMode, IEditable> NewObjectLocatedEvent;

        /// <summary>
        /// True while the pointer holds something to move: a lifted new block or an existing object
        /// given to the dragger.
        /// </summary>
        private bool _isDrag;

        /// <summary>
        /// True when the current gesture created a block through the drawer rather than grabbing an
        /// existing object; it decides whether the drawer or the dragger receives drag calls.
        /// </summary>
        private bool _createNew;

        /// <summary>
        /// Set in OnDown from whether the press lies in the stage edit area, and reset to true on
        /// up, tap and drag end; drags are ignored while it is false.
        /// </summary>
        private bool _dragAvailable;

        private IEditable _selectObject;

        private IDrawBlock _draw;

        private Drager _dragger;

        private BlockDrawMode _drawMode;

        public override void EnterState(StateParams stateParams = null)
        {
            base.EnterState(stateParams);
            UpdateParams(stateParams);
        }

        /// <summary>
        /// Draw mode values without a case leave _draw as it was. A CustomParams that is not a
        /// CustomSkinDrawParams reaches CustomSingleDraw as null through the as cast.
        /// </summary>
        private void CreateDraw(StateDrawParams stateDrawParams)
        {
            _drawMode = stateDrawParams.DrawMode;
            switch (stateDrawParams.DrawMode)
            {
                case BlockDrawMode.Single:
                    _draw = new SingleDraw(stateDrawParams.SrcId);
                    break;
                case BlockDrawMode.Multiple:
                    _draw = new MultipleDraw(stateDrawParams.DataList);
                    break;
                case BlockDrawMode.CustomDraw:
                    _draw = new CustomSingleDraw(stateDrawParams.SrcId,
                        stateDrawParams.CustomParams as CustomSkinDrawParams);
                    break;
                case BlockDrawMode.Group:
                    _draw = new GroupDraw(stateDrawParams.DataList);
                    break;
            }
        }

        /// <summary>
        /// Each update disposes the old dragger and creates a new one. Params of another type send
        /// the editor to the empty state and build no drawer.
        /// </summary>
        public override void UpdateParams(StateParams stateParams)
        {
            base.UpdateParams(stateParams);
            _dragger?.Dispose();
            _dragger = new Drager();
            if (_stateParams is not StateDrawParams stateDrawParams)
            {
                _gameStateEdit.SetEmpty();
                return;
            }
            CreateDraw(stateDrawParams);
        }

        public override void LeaveState()
        {
            base.LeaveState();
            _draw.Dispose();
        }

        public override void OnDown(Vector2 point, GameObject selectionObject)
        {
            base.OnDown(point, selectionObject);
            // The edit-area test uses the world position of the press, and a press outside the
            // area disables dragging for this gesture.
            var gridPoint = _gameApplication.AppCamera.GetPositionFromScreenPoint(point);
            _dragAvailable = _gameApplication.AppStage.IsPointInStageEditArea(gridPoint);
            _selectObject = GetObjectAtScreenPoint(point);
            // Pressing empty space outside the drawer's valid area does nothing and leaves _isDrag
            // and _createNew from before.
            if (_selectObject == null && !_draw.IsAreaInRange(point))
            {
                return;
            }
            // A hit object takes priority over creation and becomes the dragger's target.
            if (_selectObject != null)
            {
                _isDrag = true;
                _createNew = false;
                _dragger.SetTarget(_selectObject);
            }
            else
            {
                DownToCreate(point);
            }
        }

        /// <summary>
        /// Returns quietly when the drawer refuses to create at point. Blocks that can locate at
        /// once are placed and announced right away; others are lifted to wait for a tap or a drag
        /// end.
        /// </summary>
        private void DownToCreate(Vector2 point)
        {
            if (!_draw.Create(point))
            {
                return;
            }
            _createNew = true;
            if (_draw.CanLocateImmediately())
            {
                _isDrag = false;
                _draw.Locate(point);
                DispatchEvent();
            }
            else
            {
                _isDrag = true;
                _draw.Lift();
            }
        }

        public override void OnUp(Vector2 point, GameObject selectionObject)
        {
            base.OnUp(point, selectionObject);
            // Re-enables dragging after any release, including one whose press began outside the
            // edit area.
            _dragAvailable = true;
        }

        public override void OnTap(Vector2 point, GameObject selectionObject)
        {
            base.OnTap(point, selectionObject);
            // A tap on an existing object, or with no block held, places nothing.
            CoreObject editObject = GetObjectAtScreenPoint(point);
            if (editObject)
            {
                return;
            }
            if (!_isDrag)
            {
                return;
            }
            _draw.Locate(point);
            DispatchEvent();
            _isDrag = false;
            _dragAvailable = true;
        }

        private void DispatchEvent()
        {
            NewObjectLocatedEvent?.Invoke(_drawMode, _draw.GetDrawObject());
        }

        /// <summary>
        /// The start phase begins moving with the drawer for a new block or with the dragger for an
        /// existing object. The process phase moves whichever is held, and the end phase places or
        /// discards it.
        /// </summary>
        public override void OnDrag(GesturePhase phase, GameObject coreObject, Vector2 startPoint, Vector2 currentPoint, Vector2 totalMove)
        {
            base.OnDrag(phase, coreObject, startPoint, currentPoint, totalMove);
            if (!_dragAvailable)
            {
                return;
            }
            if (phase == GesturePhase.GesturePhaseStart)
            {
                if (!_isDrag)
                {
                    return;
                }
                if (_createNew)
                {
                    _draw.StartDrag(startPoint);
                }
                else
                {
                    _dragger.StartDrag(startPoint);
                }
                
            }
            else if (phase == GesturePhase.GesturePhaseProcess)
            {
                if (_isDrag)
                {
                    if (!_createNew)
                    {
                        _dragger.Drag(currentPoint);
                    }
                    else
                    {
                        _draw.Drag(currentPoint);
                    }
                }
                else
                {
                    // Reached after a block located immediately in OnDown, so further movement
                    // continues drawing instead of moving it.
                    if (_createNew)
                    {
                        _draw.DragDraw(currentPoint);
                    }
                }
            }
            else
            {
                // Ending a drag with nothing held leaves every flag untouched.
                if (!_isDrag)
                {
                    return;
                }
                if (_createNew)
                {
                    // A new block released outside the drawer's area is removed instead of placed,
                    // and no event is raised.
                    if (_draw.IsAreaInRange(currentPoint))
                    {
                        _draw.EndDrag(currentPoint);
                        DispatchEvent();
                    }
                    else
                    {
                        _draw.RemoveLocated();
                    }
                }
                else
                {
                    _dragger.EndDrag(currentPoint);
                }
                // After every held drag, new or existing, the three flags are reset and the drawer
                // is disposed.
                _isDrag = false;
                _createNew = false;
                _dragAvailable = true;
                _draw.Dispose();
            }
        }
    }
}
