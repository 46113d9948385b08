/*
 * Hands the object-editing state the bar edit object it will move and finish; the object is set
 * once at construction.
 */
using Script.Interfaces;
using Script.Operation;

namespace Script.GameEditor.Operation.Params
{
    public class StateEditObjectParams : StateParams
    {
        public IBarEditObject CurrentObject { get; private set; }

        public StateEditObjectParams(IBarEditObject barEditObject)
        {
            CurrentObject = barEditObject;
        }
    }
}
