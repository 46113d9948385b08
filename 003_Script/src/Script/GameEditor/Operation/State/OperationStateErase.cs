/*
 * Removes objects under the pointer through EditAction. A tap removes the object at the tap, and
 * every drag event of any phase removes the object under the current point, so a drag erases along
 * its path.
 */
using Script.GameEditor.EditorAction;
using Script.Manager.Object.ObjectLogic;
using Script.Operation;
using UgcCore.Define;
using UnityEngine;

namespace Script.GameEditor.Operation.State
{
    public class OperationStateErase : OperationStateBase
    {
        /// <summary>
        /// Enter and leave are empty overrides and do not call the base versions.
        /// </summary>
        public override void LeaveState()
        {
        }

        public override void EnterState(StateParams stateParams = null)
        {
        }

        public override void OnTap(Vector2 point, GameObject selectionObject)
        {
            base.OnTap(point, selectionObject);
            RemoveOne(point);
        }

        public override void OnDrag(GesturePhase phase, GameObject selectionObject, Vector2 startPoint,
            Vector2 currentPoint, Vector2 deltaPoint)
        {
            base.OnDrag(phase, selectionObject, startPoint, currentPoint, deltaPoint);
            RemoveOne(currentPoint);
        }

        private void RemoveOne(Vector2 point)
        {
            EditObject removeObject = GetObjectAtScreenPoint(point);
            if (!removeObject)
            {
                return;
            }
            EditAction.RemoveObject(removeObject);
        }
    }
}
