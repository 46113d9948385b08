/*
 * Carries an editor operation state value with the caller's event name; EnterState is the constant
 * defined for entering a state.
 */
using Script.GameEditor.Operation.State;
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class OperationStateEvent : CommonEvent
    {
        public const string EnterState = "enter_state";
        public OperationStateDefine State;

        public OperationStateEvent(string eventName, OperationStateDefine operationStateDefine) : base(eventName)
        {
            State = operationStateDefine;
        }
    }
}
