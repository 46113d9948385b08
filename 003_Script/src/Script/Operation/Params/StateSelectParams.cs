/*
 * Wraps the selected EditObject as a StateParams value; the constructor stores it unchanged.
 */
using Script.Manager.Object.ObjectLogic;

namespace Script.Operation.Params
{
    public class StateSelectParams : StateParams
    {
        public EditObject SelectedObject;

        public StateSelectParams(EditObject selectedObject)
        {
            SelectedObject = selectedObject;
        }
    }
}
