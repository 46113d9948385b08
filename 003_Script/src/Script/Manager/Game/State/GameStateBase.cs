/*
 * Serves as the base for each mode state. EnterState stores the mode being left and then calls the
 * OnEnterState hook; LeaveState calls OnLeaveState and then raises LeaveStateEvent with itself.
 * GetLastState returns the stored mode, which GameState uses to return from MoveStage and to
 * re-enter a mode. The keyboard handlers do nothing unless overridden.
 */
using System;
using UgcCore.Interfaces;
using UgcCore.IOInput.KeyBoardExecutor;

namespace Script.Manager.Game.State
{
    public class GameStateBase : IkeyboardHandler
    {
        protected GameStateDefine _lastState;

        public event Action<GameStateBase> LeaveStateEvent;


        public void EnterState(GameStateDefine lastState)
        {
            _lastState = lastState;
            OnEnterState(lastState);
        }


        protected virtual void OnEnterState(GameStateDefine lastState) { }


        public GameStateDefine GetLastState() { return _lastState; }


        public void LeaveState(GameStateDefine nextState)
        {
            OnLeaveState(nextState);
            LeaveStateEvent?.Invoke(this);
        }


        protected virtual void OnLeaveState(GameStateDefine nextState) { }

        public virtual void OnKeyDown(KeyboardInfo keyInfo) { }

        public virtual void OnKeyUp(KeyboardInfo keyInfo) { }

        public virtual void OnKeyHeld(KeyboardInfo keyInfo) { }
    }
}
