/*
 * Defines the shared behaviour of the editor's operation modes: stored parameters, references set
 * in Init, hit-testing and grid-snapping helpers, wheel zoom, and hotkeys for deleting blocks and
 * toggling the handle and grid overlays. GameStateEdit calls Init once per mode, then calls
 * EnterState, UpdateParams and LeaveState as modes change. It forwards gestures and keys to the
 * handlers here, and the virtual ones do nothing unless a mode overrides them.
 */
using Script.Events;
using Script.GameEditor.Operation;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Object.ObjectLogic;
using Script.Module.System;
using Script.Module.View;
using Script.Operation;
using UgcCore.Define;
using UgcCore.GameApplicationCore;
using UgcCore.GestureExecutor;
using UgcCore.GestureExecutor.EventHandler;
using UgcCore.IOInput.KeyBoardExecutor;
using UgcCore.Interfaces;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore;
using UgcCore.StageCore.Container;
using UnityEngine;

namespace Script.GameEditor.Operation.State
{
    public abstract class OperationStateBase : IEditGestureHandler, IkeyboardHandler
    {
        /// <summary>
        /// Replaced by every EnterState and UpdateParams call, so it holds only the latest params,
        /// or null when none were given.
        /// </summary>
        public StateParams _stateParams;
        protected GameApplication _gameApplication;

        protected GameManager _gameManager;

        protected GameStateEdit _gameStateEdit;

        protected Vector2 _startPoint;
        private StageConfig _stageConfig;
        protected bool _isKeyDownCopy;
        /// <summary>
        /// Must run before the helpers are used, because _gameApplication and _stageConfig are set
        /// only here. Returns this so a caller can chain.
        /// </summary>
        public virtual OperationStateBase Init(GameApplication gameApplication, GameStateEdit gameStateEdit)
        {
            _gameManager = GameManager.GetInstance();
            _gameApplication = gameApplication;
            _gameStateEdit = gameStateEdit;
            _stageConfig = GameManager.GetInstance().GetApplication().GameApplicationConfig.StageConfigData;
            return this;
        }

        public virtual void LeaveState()
        {
        }

        public virtual void EnterState(StateParams stateParams = null)
        {
            _stateParams = stateParams;
        }

        public virtual void UpdateParams(StateParams stateParams)
        {
            _stateParams = stateParams;
        }

        public virtual void OnDown(Vector2 point, GameObject selectionObject)
        {
        }

        public virtual void OnUp(Vector2 point, GameObject selectionObject)
        {
        }

        public virtual void OnTap(Vector2 point, GameObject selectionObject)
        {
        }

        public virtual void OnDrag(GesturePhase phase, GameObject selectionObject, Vector2 startPoint,
            Vector2 currentPoint, Vector2 deltaPoint)
        {
        }

        public void OnPinch(GesturePhase phase, PinchDirection direction)
        {
        }

        /// <summary>
        /// Converts the screen point to a reference grid cell, then walks the object container's
        /// layer index array in order and returns the object on the first layer that has one in
        /// that cell. Returns null when the cell is empty; if the object found is not an
        /// EditObject, that null is returned instead of searching further layers.
        /// </summary>
        protected EditObject GetObjectAtScreenPoint(Vector2 screenPoint)
        {
            var refGridPoint = _gameApplication.AppStage.GetRefGridPointAtScreenPoint(screenPoint);
            var objectsByLayer = _gameApplication.ObjectHolder.GetObjectAtRefGrid(refGridPoint);
            if (objectsByLayer == null) return null;
            foreach (var index in _gameApplication.AppStage.GetContainer<ObjectContainer>().GetlayerIndexArray())
                if (objectsByLayer.TryGetValue(index, out var coreObject))
                    return coreObject as EditObject;
            return null;
        }

        /// <summary>
        /// Looks in the single given layer instead of searching every layer.
        /// </summary>
        protected EditObject GetObjectAtScreenPoint(Vector2 screenPoint, int index)
        {
            var refGridPoint = _gameApplication.AppStage.GetRefGridPointAtScreenPoint(screenPoint);
            return _gameApplication.ObjectHolder.GetObjectAtRefGrid(refGridPoint, index) as EditObject;
        }

        public virtual void OnHover(HoverPhase phase, GameObject seletionObject, Vector2 currentPoint)
        {
        }

        public virtual void OnLongPress(Vector2 position, GameObject selectObject, float elapsedTime)
        {
        }

        public void OnWheelScroll(float delta)
        {
            // A positive delta zooms out; zero or a negative delta zooms in.
            if (delta > 0)
                GameManager.GetInstance().GetModule<ViewModule>().ZoomOut();
            else
                GameManager.GetInstance().GetModule<ViewModule>().ZoomIn();
        }

        /// <summary>
        /// Snaps an object to the grid cell under the pointer. An odd size, truncated to int,
        /// centres it on the cell. An even size shifts it half a cell toward the side of the cell
        /// where the pointer lies. Example: size 2, cell centre x 3, pointer at x 2.8, so result.x
        /// becomes 2.5.
        /// </summary>
        protected Vector2 GetLocatedPoint(Vector2 point, CoreObject coreObject)
        {
            var refPoint = _gameApplication.AppStage.GetRefGridPointAtScreenPoint(point);
            var refStagePoint = _gameApplication.AppStage.GetStagePositionAtRefGridPoint(refPoint, true);
            var pointFromScreen = _gameApplication.AppCamera.GetPositionFromScreenPoint(point);
            var result = refStagePoint;
            var size = coreObject.GetSize();
            if ((int) size.x % 2 != 1)
            {
                if (refStagePoint.x >= pointFromScreen.x)
                    result.x -= 0.5f;
                else
                    result.x += 0.5f;
            }

            if ((int) size.y % 2 != 1)
            {
                if (refStagePoint.y >= pointFromScreen.y)
                    result.y -= 0.5f;
                else
                    result.y += 0.5f;
            }

            // Clamps against the left edge, the ground row and the stage top.
            if (refPoint.x - size.x * 0.5f < 0)
                result.x = size.x * 0.5f;
            // Example: GroundRow 1, size.y 2 and refPoint.y 1.5 give 1.5 - 1 < 1, so result.y
            // becomes 2.
            if (refPoint.y - size.y * 0.5f < _stageConfig.GroundRow)
                result.y = size.y * 0.5f + _stageConfig.GroundRow;
            else if (refPoint.y + size.y * 0.5f >= _stageConfig.GetStageHeight())
                result.y = _stageConfig.GetStageHeight() - size.y * 0.5f;
            return result;
        }

        /// <summary>
        /// Treats position as the object's centre and size as a count of cells; the 0.5 terms let a
        /// cell-centred object reach the edges. Example: x 0.5 with width 2 gives 0.5 - 1 + 0.5 =
        /// 0, which is not below 0, so it fits; x 0.4 gives -0.1 and fails.
        /// </summary>
        protected bool IsAreaInRange(Vector3 position, Vector2 size)
        {
            if (position.x - size.x * 0.5 + 0.5 < 0) return false;
            if (position.x + size.x * 0.5 - 0.5 > _stageConfig.MaxColumnCount) return false;
            if (position.y - size.y * 0.5 + 0.5 < _stageConfig.GroundRow) return false;
            if (position.y + size.y * 0.5 - 0.5 > _stageConfig.RowCount) return false;
            return true;
        }

        protected bool IsObjectAreaInRange(CoreObject coreObject)
        {
            return IsAreaInRange(coreObject.GetCenterPoint(), coreObject.GetSize());
        }


        /// <summary>
        /// By default this calls EditAction.DeleteBlock. CopyPaste overrides it to discard its
        /// pasted objects instead.
        /// </summary>
        protected virtual void OnKeyDelete()
        {
            EditorAction.EditAction.DeleteBlock();
        }

        /// <summary>
        /// Non-virtual, so every mode shares this dispatch. Modifier keys are ignored. The delete
        /// binding is matched among editor keys, the other two among system keys, and only the
        /// first match runs.
        /// </summary>
        public void OnKeyDown(KeyboardInfo keyInfo)
        {
            if (!keyInfo.GetIsModifier())
            {
                if (HotKeyModule.IsEditorKeyByAction(HotKeyActionDefine.DeleteBlock, keyInfo.DownKey)) //删除快捷键
                {
                    OnKeyDelete();
                }
                else if (HotKeyModule.IsSystemKeyByAction(HotKeyActionDefine.BlockOriginalPosition, keyInfo.DownKey)) // 操控柄开关
                {
                    OnShowOriginalPosition();
                }
                else if (HotKeyModule.IsSystemKeyByAction(HotKeyActionDefine.ScreenRefLine, keyInfo.DownKey)) //屏幕参考线
                {
                    OnShowGrid();
                }
            }
        }

        protected virtual void OnShowOriginalPosition()
        {
            // Reads the current handle visibility and sets its opposite, so repeated presses
            // alternate.
            var stageModule = _gameManager.GetModule<Module.Stage.StageModule>();
            stageModule.HandleVisible(!stageModule.GetHandleVisible(), true);
        }

        protected virtual void OnShowGrid()
        {
            // Uses the same toggle pattern for the grid overlay.
            var stageModule = _gameManager.GetModule<Module.Stage.StageModule>();
            stageModule.GridVisible(!stageModule.GetGridVisible(), true);
        }

        /// <summary>
        /// Key up and key held are empty and not virtual, so no mode reacts to them through this
        /// class.
        /// </summary>
        public void OnKeyUp(KeyboardInfo keyInfo)
        {
        }

        public void OnKeyHeld(KeyboardInfo keyInfo)
        {
        }
    }
}
