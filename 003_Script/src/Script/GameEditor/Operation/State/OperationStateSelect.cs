/*
 * Keeps a single selected EditObject and lets the user change, drag or drop the selection. Entry
 * selects the object from StateSelectParams, and a press records the object under it. A drag from
 * empty space hands over to box selection; a drag from an object selects it if needed and moves it
 * through a Drager. A tap on another object changes the selection, a tap on the selected one
 * toggles it off, and a tap on empty space returns to the empty state.
 */
using Script.GameEditor.EditorAction;
using Script.GameEditor.Operation.Handle;
using Script.Interfaces;
using Script.Manager.Object.ObjectLogic;
using Script.Operation;
using Script.Operation.Params;
using UgcCore.Define;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.GameEditor.Operation.State
{
    public class OperationStateSelect : OperationStateBase
    {
        private readonly Drager _drager = new Drager();
        /// <summary>
        /// Object under the last press, consumed by the next drag start, which selects it before
        /// dragging.
        /// </summary>
        private EditObject _downObject;
        private bool _canDrag;

        /// <summary>
        /// True when the last press hit no object; a drag then starts box selection instead of
        /// moving.
        /// </summary>
        private bool _multiSelect;
        
        private EditObject _selectedObject;
        
        private EditObject _enterdObject;

        /// <summary>
        /// Set on each press and cleared by the first tap after it, so each press yields at most
        /// one tap action.
        /// </summary>
        private bool _canProcessTap;
        
        public override void EnterState(StateParams stateParams = null)
        {
            base.EnterState(stateParams);
            if (stateParams != null)
            {
                // A direct cast rather than as, so params of another type throw here.
                _enterdObject = ((StateSelectParams)stateParams).SelectedObject;
                SetSelectedObject(_enterdObject);
            }
            _multiSelect = false;
        }

        /// <summary>
        /// Null does nothing. The already-selected object toggles off without an EditAction call,
        /// and any other object replaces the current one and is sent to EditAction.
        /// </summary>
        private void SetSelectedObject(EditObject selectedObject)
        {
            if (!selectedObject)
            {
                return;
            }
            if (_selectedObject == selectedObject)
            {
                _selectedObject.CancelSelect();
                _selectedObject = null;
                return;
            }
                    
            if (_selectedObject)
            {
                _selectedObject.CancelSelect();
            }
            _selectedObject = selectedObject;
            _selectedObject.Select();
            EditAction.SelectObject(_selectedObject);
        }

        /// <summary>
        /// The dragger is disposed only when an object is still selected, because the early return
        /// skips it otherwise.
        /// </summary>
        public override void LeaveState()
        {
            _downObject = null;
            _canDrag = false;
            _canProcessTap = false;
            if (!_selectedObject)
            {
                return;
            }
            _selectedObject.CancelSelect();
            _selectedObject = null;
            _drager.Dispose();
        }

        public override void OnDown(Vector2 point, GameObject selectionObject)
        {
            base.OnDown(point, selectionObject);
            _canProcessTap = true;
            _downObject = GetObjectAtScreenPoint(point);
            _multiSelect = _downObject == null;
        }

        public override void OnTap(Vector2 point, GameObject selectionObject)
        {
            base.OnTap(point, selectionObject);
            if (!_canProcessTap)
            {
                return;
            }
            _canProcessTap = false;
            // A tap while a drag is active is ignored, and since the press flag is already spent,
            // acting again needs a new press.
            if (_canDrag)
            {
                return;
            }
            var editObject = GetObjectAtScreenPoint(point);
            if (editObject)
            {
                SetSelectedObject(editObject);
            }
            else
            {
                if (!_canDrag)
                {
                    _gameStateEdit.SetEmpty();
                }
            }
        }
        
        public override void OnDrag(GesturePhase phase, GameObject selectionObject, Vector2 startPoint, Vector2 currentPoint, Vector2 totalPoint)
        {
            base.OnDrag(phase, selectionObject, startPoint, currentPoint, totalPoint);
            if (phase == GesturePhase.GesturePhaseStart)
            {
                if (_multiSelect)
                {
                    // Hands off with the drag's start point so the box begins where the drag
                    // began.
                    _gameStateEdit.EnterState(OperationStateDefine.MultipleChoice, new StateMutiChoiceParams(startPoint));
                }
                else
                {
                    // A press on an object replaces the selection with it; otherwise the drag
                    // moves the current selection, which is null after a toggle-off.
                    if (_downObject)
                    {
                        if (_selectedObject)
                        {
                            _selectedObject.CancelSelect();
                        }
                        _selectedObject = _downObject;
                        _selectedObject.Select();
                        EditAction.SelectObject(_selectedObject);
                        _downObject = null;
                    }
                    _canDrag = true;
                    _drager.SetTarget(_selectedObject);
                    _drager.StartDrag(startPoint);
                }
            }
            else if(phase == GesturePhase.GesturePhaseProcess)
            {
                if (_canDrag)
                {
                    _drager.Drag(currentPoint);
                }
            }
            else
            {
                // The drag end clears _canDrag before finishing, so taps are no longer ignored
                // after it.
                if (!_canDrag)
                {
                   return;
                }
                _canDrag = false;
                _drager.EndDrag(currentPoint);
            }
        }
    }
}
