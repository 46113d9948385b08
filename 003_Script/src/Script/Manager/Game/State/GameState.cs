/*
 * Acts as the mode state machine (Empty, Edit, GamePlay, EditPlay, MoveStage) and as the gesture
 * and keyboard handler that GameManager installs on the application. It switches states in
 * response to LevelManager events and to the "EditorRun" and "move_stage" UI events. EnterState
 * leaves the old state, enters the new one with the previous mode, raises GameStateChangedEvent
 * and clears the pressed-key list. Pointer and keyboard calls are routed by CurrentState to the
 * matching state object. Keyboard input first passes non-modifier keys through UIModule, which can
 * stop them. _downList records keys whose down event reached a state, so held events are forwarded
 * only for those keys.
 */
using System;
using System.Collections.Generic;
using Script.Events;
using Script.GameEditor.Operation.State;
using Script.Manager.Game.State.GameStateImplement;
using Script.Manager.Level;
using Script.Module.UI;
using UgcCore.Define;
using UgcCore.EventCore;
using UgcCore.GameApplicationCore;
using UgcCore.Interfaces;
using UgcCore.IOInput;
using UgcCore.IOInput.KeyBoardExecutor;
using Vector2 = UnityEngine.Vector2;

namespace Script.Manager.Game.State
{
    public class GameState : IGestureHandler, IkeyboardHandler
    {
        private readonly GameManager _gameManager;
        private GameApplication _gameApplication;
        /// <summary>
        /// Set while a stage move is in progress or when a finger other than index 0 is down. It
        /// decides whether drags also move the stage.
        /// </summary>
        private bool _isDragFinger;

        /// <summary>
        /// Keys whose KeyDown reached the current state since the last switch. OnKeyHeld consults
        /// this list.
        /// </summary>
        private List<String> _downList= new List<String>();


        private GameStateBase _currentState;

        private GameStateEmpty _stateEmpty;
        private GameStateEdit _stateEdit;
        private GameStateGamePlay _stateGamePlay;
        private GameStateEditPlay _stateEditPlay;
        private GameStateMoveStage _stateMoveStage;


        public GameStateDefine CurrentState { get; private set; }

        public event Action<GameStateDefine> GameStateChangedEvent;


        public GameState()
        {
            // Relies on GameManager having created the application already, because the UI event
            // center below is reached through it.
            _gameManager = GameManager.GetInstance();
            _gameApplication = _gameManager.GetApplication();

            InitState();
            // _currentState is still null here, so EnterState takes the full path: it skips the
            // leave step and enters Empty with the property's default value as the previous state.
            EnterState(GameStateDefine.Empty);
            InitStateLisnter();
        }


        private void InitState()
        {
            _stateEmpty = new GameStateEmpty();
            _stateEdit = new GameStateEdit();
            _stateGamePlay = new GameStateGamePlay();
            _stateEditPlay = new GameStateEditPlay();
            _stateMoveStage = new GameStateMoveStage();
        }


        private void InitStateLisnter()
        {
            var levelManager = LevelManager.GetInstance();
            levelManager.LevelCreatedEvent += OnCreateLevel;
            levelManager.LevelEditEvent += OnEditLevel;
            levelManager.LevelPlayEvent += OnLevelPlay;
            levelManager.LevelEditPlayEvent += OnEditPlay;
            levelManager.LevelEditQuitEvent += OnEditQuit;
            levelManager.LevelPlayQuitEvent += OnPlayQuit;

            var uiEventCenter = _gameApplication.AppUiCanvas.GetUiEventCenter();
            uiEventCenter.AddEventListener("EditorRun", OnClickPlayBtn);
            uiEventCenter.AddEventListener("move_stage", OnMoveStage);
        }

        private void OnMoveStage(CoreEvent obj)
        {
            var e = obj as FingerMoveStageEvent;
            if (e == null) return;
            // A drag start enters MoveStage. A drag end returns to MoveStage's recorded previous
            // state. Example: in Edit, start gives MoveStage (last = Edit), and end gives
            // EnterState(Edit).
            _isDragFinger = e.IsStarted;
            EnterState(e.IsStarted ? GameStateDefine.MoveStage : _currentState.GetLastState());
        }

        private void OnEditQuit() { EnterEmpty(); }


        private void OnPlayQuit() { EnterEmpty(); }


        private void OnLevelPlay() { EnterState(GameStateDefine.GamePlay); }


        private void OnCreateLevel(LevelCreateType levelCreateType) { EnterState(GameStateDefine.Edit); }


        private void OnEditLevel() { EnterState(GameStateDefine.Edit); }


        private void OnClickPlayBtn(CoreEvent obj)
        {
            // Passes the event's IsRun flag straight to PlayEditLevel. LevelManager's
            // LevelEditPlayEvent then drives the switch through OnEditPlay.
            if ((obj as EditPlayEvent).IsRun)
                LevelManager.GetInstance().PlayEditLevel(true);
            else
                LevelManager.GetInstance().PlayEditLevel(false);
        }


        private void EnterEmpty() { EnterState(GameStateDefine.Empty); }


        private void OnEditPlay(bool startOrStop)
        {
            // true enters EditPlay; false returns to Edit.
            if (startOrStop)
                EnterState(GameStateDefine.EditPlay);
            else
                EnterState(GameStateDefine.Edit);
        }


        private void EnterState(GameStateDefine state)
        {
            var nextState = GetGameState(state);
            // Re-entering the active mode does not leave it. The state is re-entered with its own
            // stored previous mode, so that value is preserved, no change event fires and
            // _downList is kept. Example: in Edit with last Empty, OnEditLevel calls
            // _stateEdit.EnterState(Empty) again.
            if (state == CurrentState && _currentState != null)
            {
                _currentState.EnterState(_currentState.GetLastState());
                return;
            }

            _currentState?.LeaveState(state);
            _currentState = nextState;
            // CurrentState still holds the old mode here, which becomes the new state's last
            // state. Assigning CurrentState first would record the new mode as its own
            // predecessor.
            _currentState.EnterState(CurrentState);
            CurrentState = state;
            GameStateChangedEvent?.Invoke(CurrentState);
            // As a result, a key still held across the switch is ignored by OnKeyHeld until it is
            // pressed again.
            _downList.Clear();//防止切换状态时finger没有Up事件的清空组合键
        }


        private GameStateBase GetGameState(GameStateDefine gameStateDefine)
        {
            switch (gameStateDefine)
            {
                case GameStateDefine.Empty:
                    return _stateEmpty;
                case GameStateDefine.Edit:
                    return _stateEdit;
                case GameStateDefine.EditPlay:
                    return _stateEditPlay;
                case GameStateDefine.GamePlay:
                    return _stateGamePlay;
                case GameStateDefine.MoveStage:
                    return _stateMoveStage;
                default:
                    return null;
            }
        }


        public void OnDown(Vector2 point, int index, UnityEngine.GameObject selectionObject)
        {
            // Any finger other than index 0 going down turns the flag on. Once on, it stays on
            // until an up or a move-stage event changes it.
            if (!_isDragFinger) _isDragFinger = index != 0;
           
            if (CurrentState == GameStateDefine.Edit)
            {
                // Edit mode reacts only to the primary finger, index 0.
                if (index != 0) return;
                _stateEdit.OnDown(point, selectionObject);
            }
            else if (CurrentState == GameStateDefine.GamePlay)
            {
                _stateGamePlay.OnDown(point, index);
            }
            else if (CurrentState == GameStateDefine.EditPlay)
            {
                _stateEditPlay.OnDown(point, index);
            }
            
        }

        public void OnUp(Vector2 point, int index, UnityEngine.GameObject selectionObject)
        {
            // Lifting a finger other than index 0 clears the flag; lifting index 0 leaves it set.
            // Example: fingers 0 and 1 down, then 1 up, turns it off.
            if (_isDragFinger)
                _isDragFinger = index == 0;
            
            if (CurrentState == GameStateDefine.Edit)
            {
                if (index != 0) return;
                _stateEdit.OnUp(point, selectionObject);
            }
            else if (CurrentState == GameStateDefine.GamePlay)
            {
                _stateGamePlay.OnUp(point, index);
            }
            else if (CurrentState == GameStateDefine.EditPlay)
            {
                _stateEditPlay.OnUp(point, index);
            }
           
        }

        public void OnTap(Vector2 point, UnityEngine.GameObject selectionObject)
        {
            if (CurrentState == GameStateDefine.Edit)
                _stateEdit.OnTap(point, selectionObject);
            else if (CurrentState == GameStateDefine.EditPlay)
                _stateEditPlay.OnTap(point);
            else if (CurrentState == GameStateDefine.GamePlay)
                _stateGamePlay.OnTap(point);
        }

        public void OnDrag(GesturePhase phase, int index, UnityEngine.GameObject selectionObject, Vector2 startPoint, Vector2 currentPoint, Vector2 delta)
        {
            // Drags matter only in Edit and MoveStage. Both branches below can run for the same
            // event, so an index-0 drag with the flag set both moves the stage and reaches the
            // edit state, even in MoveStage.
            if (CurrentState != GameStateDefine.Edit && CurrentState != GameStateDefine.MoveStage)
                return;
           
            if (_isDragFinger)
            {
                _stateMoveStage.OnDrag(phase, startPoint, currentPoint, delta);
            }

            if (index == 0)
            {
                _stateEdit.OnDrag(phase, selectionObject, startPoint, currentPoint, delta);
            }
        }

        /// <summary>
        /// Two-finger, swipe and pinch gestures are ignored in every mode.
        /// </summary>
        public void OnTwoFingers(GesturePhase phase, Vector2 startPoint, Vector2 currentPoint, Vector2 delta) { }

        public void OnSwipe(Vector2 startPoint, SwipeDirection direction) { }

        public void OnPinch(GesturePhase phase, PinchDirection direction) { }

        public void OnHover(HoverPhase phase, UnityEngine.GameObject selectionObject, Vector2 currentPoint)
        {
            if (CurrentState != GameStateDefine.Edit)
                return;
          
            _stateEdit.OnHover(phase, selectionObject, currentPoint);
        }

        public void OnLongPress(Vector2 position, UnityEngine.GameObject selectionObject, float elapsedTime)
        {
            if (CurrentState != GameStateDefine.Edit)
                return;
           
            _stateEdit.OnLongPress(position, selectionObject, elapsedTime);
        }

        public void OnWheelScroll(float delta)
        {
            if (CurrentState != GameStateDefine.Edit)
                return;
           
            _stateEdit.OnWheelScroll(delta);
        }

        public void OnKeyDown(KeyboardInfo keyInfo)
        {
            // Modifier keys skip the UI check. Other keys go to UIModule first, and a false return
            // stops them here.
            if (!keyInfo.GetIsModifier() &&
                !_gameManager.GetModule<UIModule>().OnKeyDown(keyInfo.DownKey)) 
                return;
            
            // In Empty nothing reaches a state and the key is not recorded, so a later held event
            // for it is dropped.
            if (CurrentState == GameStateDefine.Empty) return;
            
            _currentState.OnKeyDown(keyInfo);
            // Each key is recorded at most once, however many downs arrive.
            if (!_downList.Contains(keyInfo.DownKey))
            {
                _downList.Add(keyInfo.DownKey);
            }
        }

        public void OnKeyUp(KeyboardInfo keyInfo)
        {
            if (!keyInfo.GetIsModifier() &&
                !_gameManager.GetModule<UIModule>().OnKeyUp(keyInfo.UpKey)) 
                return;
            
            // The UI check above has already run, so in Empty a key still reaches UIModule but no
            // state.
            if (CurrentState == GameStateDefine.Empty) return;
            
            _currentState.OnKeyUp(keyInfo);
            // Removal uses UpKey, as the UI check above does.
            if (_downList.Contains(keyInfo.UpKey))
            {
                _downList.Remove(keyInfo.UpKey);
            }
        }

        public void OnKeyHeld(KeyboardInfo keyInfo)
        {
            if (!keyInfo.GetIsModifier() &&
                !_gameManager.GetModule<UIModule>().OnKeyHeld(keyInfo.DownKey))
                return;

            if (CurrentState == GameStateDefine.Empty) return;

            // Held events pass only for keys whose down was delivered since the last state switch.
            if (!_downList.Contains(keyInfo.DownKey))
            {
                return;
            }
            _currentState.OnKeyHeld(keyInfo);
        }
    }
}
