/*
 * Handles box selection and group moves. A drag that starts away from the selection moves the
 * SelectionFrame. On release it selects the EditObjects inside the box: none returns to the empty
 * state, one hands over to the select state, and several are marked, sent to EditAction and
 * announced with a multi-select UI event. A drag that starts on a selected object moves the whole
 * selection through a Drager. The SelectionFrame is only picked up from the UI-added listener
 * registered in Init.
 */
using System.Collections.Generic;
using Script.Events;
using Script.GameEditor.EditorAction;
using Script.GameEditor.Operation.Handle;
using Script.Interfaces;
using Script.Manager.Object.ObjectLogic;
using Script.Operation;
using Script.Operation.Params;
using Script.UI;
using UgcCore.EventCore;
using UgcCore.EventCore.EventImplements;
using UgcCore.GameApplicationCore;
using UgcCore.StageCore.StageGizmos;
using UnityEngine;
using UgcCore.Define;

namespace Script.GameEditor.Operation.State
{
    public class OperationStateMultiChoice : OperationStateBase
    {
        /// <summary>
        /// Filled by OnUiInited when the UI adds a SelectionFrame; entry, taps, drags and
        /// ClearSelection all call into it.
        /// </summary>
        private SelectionFrame _selectionFrame;
        private readonly Drager _drager = new Drager();

        /// <summary>
        /// Result of the last box selection; null until the first box finishes and replaced by each
        /// finished box.
        /// </summary>
        private List<EditObject> _selectedObjects;

        private StageGizmosPreLocate _stageGizmosPreLocate;

        /// <summary>
        /// Both events are created once in Init and reused for every dispatch.
        /// </summary>
        private MultipleSelectEvent _multiSelectEvent;
        private MultipleSelectEvent _multiLeaveEvent;

        /// <summary>
        /// Object under the last press, kept only when it is not part of a selection of two or
        /// more; a drag starting from it switches to the select state for that object.
        /// </summary>
        private EditObject _downObject;

        /// <summary>
        /// True while the current drag moves the selection rather than drawing the box; it also
        /// stops a tap on an object from switching to select.
        /// </summary>
        private bool _drag;

        public override OperationStateBase Init(GameApplication gameApplication, GameStateEdit gameStateEdit)
        {
            base.Init(gameApplication, gameStateEdit);
            _gameApplication.AppUiCanvas.GetUiEventCenter().AddEventListener("ui_added", OnUiInited);
            _multiSelectEvent = new MultipleSelectEvent("multi_select");
            _multiLeaveEvent = new MultipleSelectEvent("multi_cancel");
            return this;
        }

        private void OnUiInited(CoreEvent obj)
        {
            // Every UI-added event arrives here. Anything that is not a SelectionFrame is ignored,
            // and a later frame replaces an earlier one.
            var uiAddedEvent = obj as UIAddedEvent;
            SelectionFrame selectionFrame = uiAddedEvent.UiMonoBehaviour as SelectionFrame;
            if (selectionFrame == null)
            {
                return;
            }
            _selectionFrame = selectionFrame;
        }

        /// <summary>
        /// Does not call the base LeaveState; it deselects, disposes the dragger and dispatches the
        /// multi-cancel event.
        /// </summary>
        public override void LeaveState()
        {
            ClearSelection();
            _drager.Dispose();
            _gameApplication.AppUiCanvas.GetUiEventCenter().DispatchEvent(_multiLeaveEvent);
        }

        public override void OnDown(Vector2 point, GameObject selectionObject)
        {
            base.OnDown(point, selectionObject);
            _downObject = GetObjectAtScreenPoint(point);
            // The count must exceed one: with a single-object selection the pressed object is
            // still kept, so a drag from it goes to the select state.
            if (_selectedObjects != null && _selectedObjects.Count > 1 && _selectedObjects.Contains(_downObject))
            {
                _downObject = null;
            }
        }

        public override void OnTap(Vector2 point, GameObject selectionObject)
        {
            base.OnTap(point, selectionObject);
            // The frame is stopped on every tap. After a group drag, a tap on an object keeps the
            // selection, while a tap on empty space clears it.
            _selectionFrame.StopMove();
            EditObject editObject = GetObjectAtScreenPoint(point);
            if (editObject)
            {
                if (!_drag)
                {
                    _gameStateEdit.EnterState(OperationStateDefine.Select, new StateSelectParams(editObject));
                }
            }
            else
            {
                ClearSelection();
                _gameStateEdit.SetEmpty();
            }
        }

        /// <summary>
        /// Deselects each entry that tests true, then resets _drag and the EditAction selection;
        /// the _selectedObjects list itself is kept.
        /// </summary>
        private void ClearSelection()
        {
            if (_selectedObjects == null)
            {
                return;
            }
            
            foreach (var selectedObject in _selectedObjects)
            {
                if (selectedObject)
                {
                    selectedObject.CancelSelect();
                }
            }
            _selectionFrame.StopMove();
            _drag = false;
            EditAction.ClearSelect();
        }

        public override void EnterState(StateParams stateParams = null)
        {
            base.EnterState(stateParams);
            _stageGizmosPreLocate ??= _gameApplication.AppStage.GetGizmos<StageGizmosPreLocate>();
            // A drag from empty space brings its start point; the multiple-select button brings none,
            // and the box starts with the next drag.
            if (stateParams is StateMutiChoiceParams choiceParams) Start(choiceParams.StartPoint);
        }

        private void Start(Vector2 startPoint)
        {
            _selectionFrame.StartMove(startPoint);
        }

        /// <summary>
        /// The start phase picks one of three paths: a kept _downObject switches to select, a start
        /// off the selection begins a new box, and a start on a selected object begins a group
        /// move. Later phases follow that choice until the end phase drops the group or resolves
        /// the box. The base OnDrag is not called.
        /// </summary>
        public override void OnDrag(GesturePhase phase, GameObject selectionObject, Vector2 startPoint, Vector2 currentPoint, Vector2 totalPoint)
        {
            if (phase == GesturePhase.GesturePhaseStart)
            {
                if (_downObject)
                {
                    _gameStateEdit.EnterState(OperationStateDefine.Select, new StateSelectParams(_downObject));
                    _downObject = null;
                    return;
                }
                var editObject = GetObjectAtScreenPoint(startPoint);
                // On empty space editObject is null and so is not in the list, which also starts a
                // box.
                if (_selectedObjects == null || !_selectedObjects.Contains(editObject))
                {
                    _drag = false;
                    Start(startPoint);
                    return;
                }
                // Each EditObject is cast to IDragable so the dragger moves them as one set.
                _drager.SetTarget(_selectedObjects.ConvertAll(x => (IDragable)x));
                _drager.StartDrag(startPoint);
                _drag = true;
            }
            else if(phase != GesturePhase.GesturePhaseEnd)
            {
                if (_drag)
                {
                    _drager.Drag(currentPoint);
                }
                else
                {
                    // totalPoint is the movement since the start, so the frame spans from
                    // startPoint to startPoint plus totalPoint.
                    _selectionFrame.Move(totalPoint);
                }
            }
            else
            {
                if (_drag)
                {
                    _drager.EndDrag(currentPoint);
                }
                else
                {
                    _selectionFrame.StopMove();
                    // The old selection is cleared before the box is resolved, so a new box never
                    // adds to it.
                    ClearSelection();
                    // A drag from (100,100) with total movement (50,-20) gives box corners
                    // (100,100) and (150,80).
                    _selectedObjects = _gameApplication.ObjectHolder.GetObjectsInRangeByScreenPoint<EditObject>(startPoint, startPoint + totalPoint);
                    
                    // With zero hits the editor is set to empty, and no multi-select event
                    // is dispatched.
                    if (_selectedObjects.Count == 0)
                    {
                        _gameStateEdit.SetEmpty();
                        return;
                    }

                    if (_selectedObjects.Count == 1)//单选直接进入select模式
                    {
                        _gameStateEdit.EnterState(OperationStateDefine.Select, new StateSelectParams(_selectedObjects[0]));
                        return;
                    }
                    
                    // Objects are marked only after the count checks, so a single hit is selected
                    // by the select state instead.
                    MarkSelected(true);
                    EditAction.SelectObject(_selectedObjects);
                    _gameApplication.AppUiCanvas.GetUiEventCenter().DispatchEvent(_multiSelectEvent);
                }
            }
        }

        private void MarkSelected(bool isSelected)
        {
            foreach (var coreObject in _selectedObjects)
            {
                if (isSelected)
                {
                    coreObject.Select();
                }
                else
                {
                    coreObject.CancelSelect();
                }
            }
        }
    }
}
