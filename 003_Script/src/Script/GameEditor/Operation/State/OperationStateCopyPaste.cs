/*
 * Shows the pasted clipboard objects as a group that the user drags into place. Entering the mode
 * pastes the objects and centres them in the camera view, a drag moves them, and releasing either
 * places or discards them. Leaving the mode, saving the level or pressing delete removes any
 * objects that were not placed.
 */
using System.Collections.Generic;
using Script.GameEditor.EditorAction;
using Script.GameEditor.Operation.Handle;
using Script.Interfaces;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Operation;
using UgcCore.Define;
using UnityEngine;

namespace Script.GameEditor.Operation.State
{
    public class OperationStateCopyPaste:OperationStateBase
    {
        private Drager _drager=new Drager();
        private List<IEditable> _editObjects;
        public override void EnterState(StateParams stateParams = null)
        {
            base.EnterState(stateParams);
            ClearLast();
            LevelManager.GetInstance().LevelBeforeSaveEvent+=(OnLevelBeforeSave);
            // Pasted objects move so that the group's bounds centre lands on the view centre,
            // keeping their relative offsets. Example: view centre (10,5), bounds centre (2,2) and
            // an object at (1,3) give (9,6), with z forced to -2.
            _editObjects= EditAction.Paste();
            Vector3 center = _gameApplication.AppCamera.GetViewBounds().center;
            Bounds bounds = _drager.CaculateBounds(_editObjects);
            foreach (var obj in _editObjects)
            {
                Vector3 newPos = center - bounds.center + obj.GetPosition();
                newPos.z = -2;
                obj.SetPosition(newPos);
            }
        }

        private void OnLevelBeforeSave()
        {
            ClearLast();
        }

        public override void LeaveState()
        {
            base.LeaveState();
            // Pairs with the subscription made in EnterState, so a save only clears objects while
            // this mode is active.
            LevelManager.GetInstance().LevelBeforeSaveEvent-=(OnLevelBeforeSave);
            ClearLast();
        }
        
        private void ClearLast()
        {
            if (_editObjects == null) return;
            foreach (var temp in _editObjects)
            {
                ObjectManager.GetInstance().RemoveObject(temp as Manager.Object.ObjectLogic.EditObject);
            }
            _editObjects.Clear();
        }
        
        public override void OnDrag(GesturePhase phase, GameObject selectionObject, Vector2 startPoint, Vector2 currentPoint,
            Vector2 deltaPoint)
        {
            base.OnDrag(phase, selectionObject, startPoint, currentPoint,deltaPoint);
            if (phase == GesturePhase.GesturePhaseStart)
            {
                _drager.SetTarget(_editObjects.ConvertAll(x=>(IDragable)x));
                _drager.StartDrag(startPoint);
            }
            else if(phase==GesturePhase.GesturePhaseProcess)
            {
                _drager.Drag(currentPoint);
            }
            else
            {
                // Releasing inside the stage area places the group; releasing outside it removes
                // the pasted objects.
                if (_drager.IsAreaInRange(currentPoint))
                {
                    _drager.EndDrag(currentPoint);
                }
                else
                {
                    ClearLast();
                }
                // Nulling the list before SetEmpty makes LeaveState's ClearLast find nothing, so
                // placed objects are kept.
                _editObjects = null;
                _gameStateEdit.SetEmpty();
            }
        }
        
        protected override void OnKeyDelete()
        {
            ClearLast();
            _gameStateEdit.SetEmpty();
        }
    }
}
