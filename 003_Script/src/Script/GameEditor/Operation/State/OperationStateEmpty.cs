/*
 * Idle editor state. A press on an object switches to the select state for that object, while a
 * press on empty space followed by a drag starts a box selection from the drag's start point.
 * Delete key handling does nothing here.
 */
using Script.Manager.Object.ObjectLogic;
using Script.Operation;
using Script.Operation.Params;
using UgcCore.Define;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.GameEditor.Operation.State
{
    public class OperationStateEmpty : OperationStateBase
    {
        /// <summary>
        /// Set by a press on empty space and cleared once the first drag hands off to multiple
        /// choice.
        /// </summary>
        private bool _isEmptyDown;
        public override void OnDown(Vector2 point, GameObject selectionObject)
        {
            base.OnDown(point, selectionObject);
            var editObject = GetObjectAtScreenPoint(point);
            if (!editObject)
            {
                _isEmptyDown = true;
                return;
            }
            _gameStateEdit.EnterState(OperationStateDefine.Select, new StateSelectParams(editObject));
        }

        public override void OnDrag(GesturePhase phase, GameObject selectionObject, Vector2 startPoint, Vector2 currentPoint, Vector2 deltaPoint)
        {
            base.OnDrag(phase, selectionObject, startPoint, currentPoint, deltaPoint);
            if (!_isEmptyDown)
            {
                return;
            }
            _gameStateEdit.EnterState(OperationStateDefine.MultipleChoice, new StateMutiChoiceParams(startPoint));
            _isEmptyDown = false;
        }

        protected override void OnKeyDelete()
        {
        }
    }
}
