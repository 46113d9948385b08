/*
 * Lets the pointer move one bar edit object cell by cell. Each drag step converts the pointer to a
 * reference grid point and calls MoveToGrid when the cell changes and lies in the edit area.
 * Releasing calls EditEnd at the release cell and returns the editor to the empty state. The
 * object comes from StateEditObjectParams on entry and on update.
 */
using Script.GameEditor.Operation.Params;
using Script.Interfaces;
using Script.Operation;
using Script.Operation.Params;
using UgcCore.Define;
using UgcCore.GameApplicationCore;
using UgcCore.StageCore;
using UnityEngine;

namespace Script.GameEditor.Operation.State
{
    public class OperationStateEditObject : OperationStateBase
    {
        private IBarEditObject _editObject;

        private Stage _stage;

        private Vector2 _lastGrid;

        public override void EnterState(StateParams stateParams = null)
        {
            base.EnterState(stateParams);
            _stage = _gameApplication.AppStage;
            // Reset on each entry so the first drag step is compared against (-1000, -1000) rather
            // than a cell from an earlier session.
            _lastGrid = new Vector2(-1000, -1000);
            _editObject = ((stateParams as StateEditObjectParams).CurrentObject);
        }

        public override void UpdateParams(StateParams stateParams)
        {
            base.UpdateParams(stateParams);
            _editObject = ((stateParams as StateEditObjectParams).CurrentObject);
        }

        public override void OnUp(Vector2 point, GameObject selectionObject)
        {
            base.OnUp(point, selectionObject);
            var cursorGrid = _stage.GetRefGridPointAtScreenPoint(point);
            _editObject.EditEnd(cursorGrid);
            _gameStateEdit.SetEmpty();
        }

        public override void OnDrag(GesturePhase phase, GameObject selectionObject, Vector2 startPoint, Vector2 currentPoint,
            Vector2 deltaPoint)
        {
            base.OnDrag(phase, selectionObject, startPoint, currentPoint, deltaPoint);
            var cursorGrid = _stage.GetRefGridPointAtScreenPoint(currentPoint);
            var grid = (Vector2)cursorGrid;
            // Repeated events inside one cell do nothing. _lastGrid is updated before the
            // edit-area test, so an outside cell is remembered while the object stays at its last
            // valid cell.
            if (grid.Equals(_lastGrid))
            {
                return;
            }
            _lastGrid = grid;
            if (!_stage.IsPointInStageEditArea(grid))
            {
                return;
            }
            _editObject.MoveToGrid(grid);
        }

        public override void LeaveState()
        {
            base.LeaveState();
        }
    }
}
