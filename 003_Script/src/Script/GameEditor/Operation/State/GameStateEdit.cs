/*
 * Runs the level editor's operation modes as a small state machine. A fixed table maps each
 * OperationStateDefine to one OperationStateBase instance, and one of them is current at a time.
 * UI events, level lifecycle events and hotkeys switch modes through EnterState, which leaves the
 * old mode before entering the new one. Gestures from the editor input go first to handler
 * components on the touched GameObject, and then to the current mode. Mode changes and newly
 * placed objects are broadcast on a static event center that other code joins through
 * AddEditEvent.
 */
using System;
using System.Collections.Generic;
using Script.Events;
using Script.Events.GameEditEvent;
using Script.GameEditor.Operation;
using Script.GameEditor.Operation.Params;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Level;
using Script.Module.System;
using Script.Module.View;
using Script.Operation;
using Script.UILogic.Setting;
using UgcCore.Define;
using UgcCore.EventCore;
using UgcCore.GameApplicationCore;
using UgcCore.GestureExecutor.EventHandler;
using UgcCore.IOInput.KeyBoardExecutor;
using UgcCore.StageCore;
using UgcCore.UICore;
using UnityEngine;

namespace Script.GameEditor.Operation.State
{
    public class GameStateEdit : GameStateBase, IEditGestureHandler
    {
        /// <summary>
        /// Static, so one event center is shared by every GameStateEdit instance. Listeners added
        /// through AddEditEvent receive "enter_state" and "new_object_located" from any of them.
        /// </summary>
        private static GameEditEventCenter _editEventCenter = new GameEditEventCenter();

        /// <summary>
        /// Each mode is created once here and reused. Switching modes never allocates a new state,
        /// so a mode's fields keep their values between visits unless its EnterState or LeaveState
        /// resets them.
        /// </summary>
        private readonly Dictionary<OperationStateDefine, OperationStateBase> _stateList =
            new Dictionary<OperationStateDefine, OperationStateBase>
            {
                {OperationStateDefine.Empty, new OperationStateEmpty()},
                {OperationStateDefine.Draw, new OperationStateDraw()},
                {OperationStateDefine.Erase, new OperationStateErase()},
                {OperationStateDefine.MultipleChoice, new OperationStateMultiChoice()},
                {OperationStateDefine.EditorMusic, new OperationStateMusic()},
                {OperationStateDefine.Select, new OperationStateSelect()},
                {OperationStateDefine.EditObject, new OperationStateEditObject()},
                {OperationStateDefine.CopyPaste, new OperationStateCopyPaste()}
            };

        private OperationStateBase _currentState;
        private GameManager _gameManager;

        private UIEventCenter _uiEventCenter;

        private Stage _stage;
        /// <summary>
        /// Set by a finger down or a drag in its process phase, and cleared by a finger up or any
        /// other drag phase. While it is set, copy-paste requests and the forwarding of key down
        /// and key up are ignored.
        /// </summary>
        private bool _isDragging = false;
        /// <summary>
        /// Reused by OnKeyHeld for every camera step. Each step sets only one axis to a non-zero
        /// value of plus or minus 0.5.
        /// </summary>
        private Vector2 _moveDelta = new Vector2(0.5f, 0.5f);

        public GameStateEdit()
        {
            Init();
        }

        /// <summary>
        /// Static, so code without a reference to the instance can read the active mode. It is
        /// written at the start of EnterState, before the mode lookup.
        /// </summary>
        public static OperationStateDefine CurrentState { get; private set; }

        private void Init()
        {
            _gameManager = GameManager.GetInstance();
            // Starts in Empty without calling its EnterState. A later switch to any other mode
            // calls Empty's LeaveState first.
            _currentState = GetState(OperationStateDefine.Empty);
            _uiEventCenter = GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter();
            // These UI events are subscribed once, for the lifetime of the instance. Each handler
            // either enters a specific mode or falls back to Empty.
            _uiEventCenter.AddEventListener("pc_resource_drag_item", OnPCSourceItemClick);
            _uiEventCenter.AddEventListener("enter_multiple_select", OnMultiSelection);
            _uiEventCenter.AddEventListener("_erase", OnStartErase);
            _uiEventCenter.AddEventListener("music_event", OnMusic);
            _uiEventCenter.AddEventListener("copy_paste", OnCopyPaste);
            _uiEventCenter.AddEventListener("source_swap", OnSourceSwap);
            _uiEventCenter.AddEventListener("delete_custom_block", OnCustomBlockChanged);
            _uiEventCenter.AddEventListener("add_custom_block", OnCustomBlockChanged);
            _uiEventCenter.AddEventListener("show_panel", OnOpenSetting);

            LevelManager.GetInstance().LevelEditInitedEvent += OnLevelEditInited;
            LevelManager.GetInstance().LevelEditPlayEvent += OnLevelEditPlay;
            LevelManager.GetInstance().LevelEditQuitEvent += OnQuitEditLevel;

            // The Draw mode reports placed objects through its own event. This forwards them to
            // the shared edit event center through OnNewObjectLocated.
            var stateDraw = _stateList[OperationStateDefine.Draw] as OperationStateDraw;
            stateDraw.NewObjectLocatedEvent += OnNewObjectLocated;

            // Every mode receives the application and this instance. This is how modes can call
            // back, for example to SetEmpty, when they finish.
            foreach (var temp in _stateList.Values) temp.Init(_gameManager.GetApplication(), this);
        }

        private void OnQuitEditLevel()
        {
            EditorAction.EditAction.ClearAll();
            SetEmpty();
        }

        private void OnPCSourceItemClick(CoreEvent obj)
        {
            // Only a draw item enters Draw, carrying its source id, draw mode, created block data
            // and custom params. If Draw is already current, only its params are replaced.
            var evt = obj as Events.UIEvent.PCResourceDragItemEvent;
            if (evt && evt.IsDraw)
            {
                EnterState(OperationStateDefine.Draw, new StateDrawParams
                {
                    SrcId = evt.SrcId,
                    DrawMode = evt.DrawMode,
                    DataList = evt.CreatedBlockDataList,
                    CustomParams = evt.CustomParams
                });
                return;
            }

            // A resource click that is not a draw item leaves Erase and music modes running and
            // resets every other mode to Empty.
            if (_currentState is OperationStateErase || _currentState is OperationStateMusic) return;

            SetEmpty();
        }

        protected override void OnEnterState(GameStateDefine lastState)
        {
            base.OnEnterState(lastState);

            // _stage is assigned only here, so the camera hotkeys in OnKeyHeld rely on this state
            // having been entered.
            _stage = GameManager.GetInstance().GetApplication().AppStage;
            // Objects created from now on are checked in OnCreateObject. Bar edit objects get
            // their EnterEditEvent wired to OnEditObject, which switches into EditObject mode.
            Manager.Object.ObjectManager.GetInstance().CreateObjectEvent += OnCreateObject;
        }

        private void OnCreateObject(Manager.Object.ObjectLogic.EditObject obj)
        {
            if (obj is IBarEditObject editObject) editObject.EnterEditEvent += OnEditObject;
        }

        private void OnCustomBlockChanged(CoreEvent obj)
        {
            if (!(obj is Events.UIEvent.CustomBlockEvent)) return;
            SetEmpty();
        }

        private void OnCopyPaste(CoreEvent obj)
        {
            // A paste cannot start while a finger is down or a drag is in progress.
            if (_isDragging)
            {
                return;
            }

            // Copy-paste needs at least one clipboard object. With none, a short prompt is shown
            // and the mode does not change.
            if (EditorAction.EditAction.GetClipBoardObjects().Count <= 0)
            {
                UILogic.Common.PromptText.Show("请先选中块再进行复制", 0.8f, 1.5f);
                return;
            }

            EnterState(OperationStateDefine.CopyPaste, null);
        }

        private void OnOpenSetting(CoreEvent panel)
        {
            // Only the settings panel resets the mode. Showing or hiding any other panel leaves
            // the current tool active.
            if ((panel as Events.PanelShowHideEvent).TargetPanel is SettingPanel) SetEmpty();
        }

        private void OnLevelEditPlay(bool obj)
        {
            // Resets to Empty only when the flag is true. False leaves the current mode as it is.
            if (obj) SetEmpty();
        }

        private void OnEditObject(IBarEditObject barEditObject)
        {
            // The object that asked to be edited becomes the EditObject mode's parameters.
            EnterState(OperationStateDefine.EditObject, new StateEditObjectParams(barEditObject));
        }

        private void OnSourceSwap(CoreEvent obj)
        {
            SetEmpty();
        }

        private void OnMusic(CoreEvent obj)
        {
            // The music event works as a toggle: a running flag enters EditorMusic, and anything
            // else returns to Empty.
            if ((obj as MusicEvent).IsRunning)
                EnterState(OperationStateDefine.EditorMusic, null);
            else
                SetEmpty();
        }

        public void SetEmpty()
        {
            EnterState(OperationStateDefine.Empty, null);
        }

        private void OnLevelEditInited()
        {
            SetEmpty();
        }

        private void OnStartErase(CoreEvent obj)
        {
            // The erase event works the same way: IsErase true enters Erase, and false returns to
            // Empty.
            if ((obj as EraseEvent).IsErase)
                EnterState(OperationStateDefine.Erase, null);
            else
                SetEmpty();
        }

        private void OnMultiSelection(CoreEvent obj)
        {
            EnterState(OperationStateDefine.MultipleChoice, null);
        }

        public static void AddEditEvent(string eventName, Action<CoreEvent> listener)
        {
            _editEventCenter.AddEventListener(eventName, listener);
        }

        public static void RemoveEditEvent(string eventName, Action<CoreEvent> listener)
        {
            _editEventCenter.RemoveListener(eventName, listener);
        }

        /// <summary>
        /// Entering the mode that is already current only swaps its params: it does not leave and
        /// re-enter, and no event is dispatched. Otherwise the old mode's LeaveState runs before
        /// the new mode's EnterState, and "enter_state" is broadcast last. For example, with Draw
        /// current, EnterState(Draw, p) only calls UpdateParams(p), while EnterState(Erase) calls
        /// Draw.LeaveState, then Erase.EnterState(null), then dispatches.
        /// </summary>
        public void EnterState(OperationStateDefine state, StateParams stateParams = null)
        {
            CurrentState = state;

            var nextState = GetState(state);
            if (nextState == _currentState)
            {
                nextState.UpdateParams(stateParams);
                return;
            }

            _currentState.LeaveState();
            _currentState = nextState;
            // For a define with no table entry, GetState returns null, and the method stops here
            // without entering a mode or broadcasting.
            if (_currentState == null) return;
            _currentState.EnterState(stateParams);
            _editEventCenter.DispatchEvent(new Events.OperationStateEvent("enter_state", state));
        }

        private void OnNewObjectLocated(BlockDrawMode drawMode, IEditable drawObject)
        {
            _editEventCenter.DispatchEvent(new NewObjectDrawEvent("new_object_located", drawMode, drawObject));
        }

        private OperationStateBase GetState(OperationStateDefine state)
        {
            // TryGetValue leaves result null when the key is missing.
            _stateList.TryGetValue(state, out var result);
            return result;
        }

        /// <summary>
        /// Erase mode receives the down event directly and skips component handlers. Otherwise a
        /// FingerDownHandler on the touched object sees the event first, and the mode gets it only
        /// if ProcessNext returns true.
        /// </summary>
        public void OnDown(Vector2 point, GameObject selectObject)
        {
            _isDragging = true;
            if (CurrentState == OperationStateDefine.Erase)
            {
                _currentState.OnDown(point, selectObject);
                return;
            }

            if (selectObject)
            {
                var fingerDownHandler = selectObject.GetComponent<FingerDownHandler>();
                if (fingerDownHandler)
                {
                    fingerDownHandler.OnDown(point);
                    if (!fingerDownHandler.ProcessNext()) return;
                }
            }

            _currentState.OnDown(point, selectObject);
        }

        public void OnUp(Vector2 point, GameObject selectObject)
        {
            // The dragging flag is cleared even when a handler consumes the up event.
            _isDragging = false;
            if (selectObject)
            {
                var fingerUpHandler = selectObject.GetComponent<FingerUpHandler>();
                if (fingerUpHandler)
                {
                    fingerUpHandler.OnUp(point);
                    if (!fingerUpHandler.ProcessNext()) return;
                }
            }

            _currentState.OnUp(point, selectObject);
        }

        public void OnTap(Vector2 point, GameObject selectionObject)
        {
            // As in OnDown, Erase mode bypasses the object's TapHandler.
            if (CurrentState == OperationStateDefine.Erase)
            {
                _currentState.OnTap(point, selectionObject);
                return;
            }

            if (selectionObject)
            {
                var tapHandler = selectionObject.GetComponent<EditFingerHandler.TapHandler>();
                if (tapHandler)
                {
                    tapHandler.OnTap(point);
                    if (!tapHandler.ProcessNext()) return;
                }
            }

            _currentState.OnTap(point, selectionObject);
        }

        public void OnDrag(GesturePhase phase, GameObject selectionObject, Vector2 startPoint, Vector2 currentPoint,
            Vector2 totalPoint)
        {
            // Only the process phase counts as dragging. The start and end phases clear the flag,
            // so key input resumes once a drag finishes.
            _isDragging = phase == GesturePhase.GesturePhaseProcess;
            if (selectionObject)
            {
                var dragHandler = selectionObject.GetComponent<DragHandler>();
                if (dragHandler)
                {
                    dragHandler.OnDrag(phase, startPoint, currentPoint, totalPoint);
                    if (!dragHandler.ProcessNext()) return;
                }
            }

            _currentState.OnDrag(phase, selectionObject, startPoint, currentPoint, totalPoint);
        }

        public void OnPinch(GesturePhase phase, PinchDirection direction)
        {
            // Pinch goes straight to the mode with no component handler.
            // OperationStateBase.OnPinch is non-virtual and empty.
            _currentState.OnPinch(phase, direction);
        }

        public void OnHover(HoverPhase phase, GameObject selectionObject, Vector2 currentPoint)
        {
            if (selectionObject)
            {
                var fingerHandler = selectionObject.GetComponent<FingerHoverHandler>();
                if (fingerHandler)
                {
                    fingerHandler.OnHover(phase, currentPoint);
                    if (!fingerHandler.ProcessNext()) return;
                }
            }

            _currentState.OnHover(phase, selectionObject, currentPoint);
        }

        public void OnLongPress(Vector2 position, GameObject gameObject, float elapsedTime)
        {
            // CopyPaste receives long presses before any LongPressHandler, so objects under the
            // finger cannot intercept them while pasting.
            if (_currentState is OperationStateCopyPaste)
            {
                _currentState.OnLongPress(position, gameObject, elapsedTime);
                return;
            }

            if (gameObject)
            {
                var longPressHandler = gameObject.GetComponent<EditFingerHandler.LongPressHandler>();
                if (longPressHandler)
                {
                    longPressHandler.OnLong(position, elapsedTime);
                    if (!longPressHandler.ProcessNext()) return;
                }
            }

            _currentState.OnLongPress(position, gameObject, elapsedTime);
        }

        public void OnWheelScroll(float delta)
        {
            // Wheel zoom is implemented once, as a non-virtual method in OperationStateBase, so
            // every mode zooms the same way.
            _currentState.OnWheelScroll(delta);
        }

        public override void OnKeyUp(KeyboardInfo keyInfo)
        {
            // The base handling always runs. Only the forwarding to the mode is suppressed while
            // dragging.
            base.OnKeyUp(keyInfo);
            if (_isDragging)
            {
                return;
            }

            _currentState.OnKeyUp(keyInfo);
        }

        public override void OnKeyDown(KeyboardInfo keyInfo)
        {
            base.OnKeyDown(keyInfo);
            if (_isDragging)
            {
                return;
            }

            _currentState.OnKeyDown(keyInfo);
        }

        public override void OnKeyHeld(KeyboardInfo key)
        {
            // Held modifier keys are ignored entirely.
            if (key.GetIsModifier()) return;

            // The EmptyState key resets the mode but does not skip the camera checks below.
            if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.EmptyState, key.DownKey))
            {
                SetEmpty();
            }

            // Vertical and horizontal bindings are checked independently. Each match moves the
            // stage 0.5 units along one axis per held-key callback; for example, a held
            // CameraMoveLeft key passes (-0.5, 0) to Stage.Drag.
            if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.CameraMoveUp, key.DownKey)) //上
            {
                _moveDelta.x = 0;
                _moveDelta.y = 0.5f;
                _stage.Drag(_moveDelta);
            }
            else if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.CameraMoveDown, key.DownKey)) //下
            {
                _moveDelta.x = 0;
                _moveDelta.y = -0.5f;
                _stage.Drag(_moveDelta);
            }

            if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.CameraMoveLeft, key.DownKey)) //左
            {
                _moveDelta.x = -0.5f;
                _moveDelta.y = 0;
                _stage.Drag(_moveDelta);
            }
            else if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.CameraMoveRight, key.DownKey)) //右
            {
                _moveDelta.x = 0.5f;
                _moveDelta.y = 0;
                _stage.Drag(_moveDelta);
            }
        }
    }
}
