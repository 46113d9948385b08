/*
 * Three hooks for a state: EnterState, UpdateState and LeaveState.
 */
#pragma warning disable CS1591
namespace UgcCore.ObjectCore
{
    public interface IState
    {
        void EnterState();
        void UpdateState();
        void LeaveState();
    }
}
