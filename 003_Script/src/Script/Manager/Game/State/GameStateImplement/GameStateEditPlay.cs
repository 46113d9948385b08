/*
 * Game state used while a level from the editor is played. On entry it finds the player, listens
 * for its death-complete event and registers itself with PlayerControlModule as the input source.
 * Touches and hotkeys become jump and attack press and release events for subscribers, and each
 * touch also plays a click effect. When the player's death completes, or the state is left, it
 * unhooks itself; the death handler then calls LevelManager.PlayEditLevel(false).
 */
using UgcCore.Define;
using UgcCore.GameApplicationCore;
using UgcCore.IOInput.KeyBoardExecutor;
using UnityEngine;

namespace Script.Manager.Game.State.GameStateImplement
{
    using Level;
    using Module.Control;
    using Module.Effects;
    using Module.System;
    using Object;
    using Object.ObjectLogic;
    using Script.Interfaces;
    using System;

    /// <summary>
    /// 关卡编辑器游玩时的游戏状态
    /// </summary>
    public class GameStateEditPlay : GameStateBase, IPlayGestureHandler, IPlayerController
    {

        private Player _mainPlayer;

        private EffectModule _effectModule;

        protected override void OnEnterState(GameStateDefine lastState)
        {
            _mainPlayer = ObjectManager.GetInstance().GetPlayer();
            // Removing before adding keeps a single subscription even if the state is entered
            // again without being left.
            _mainPlayer.DieCompleteEvent -= OnDieComplete;
            _mainPlayer.DieCompleteEvent += OnDieComplete;

            _effectModule = GameManager.GetInstance().GetModule<EffectModule>();

            GameManager.GetInstance().GetModule<PlayerControlModule>().Register(this);
        }

        private void OnDieComplete()
        {
            // Unsubscribes before the level call so the handler runs once per subscription.
            _mainPlayer.DieCompleteEvent -= OnDieComplete;
            LevelManager.GetInstance().PlayEditLevel(false);
        }

        public void OnDown(Vector2 point, int fingerIndex)
        {
            // The left half of the screen presses attack and the right half presses jump; OnUp
            // releases by a similar split.
            bool isLeft = point.x < Screen.width / 2f;

            DispatchEvent(isLeft ? PressAttackEvent : PressJumpEvent);

            var gameCamera = GameManager.GetInstance().GetApplication().AppCamera;
            point = gameCamera.GetPositionFromScreenPoint(point);
            // Converts the touch to world space and then subtracts the view centre (min corner
            // plus half the size). With min (0,0), size (20,10) and a touch at (15,5), the effect
            // lands at (5,0).
            point -= (gameCamera.GetViewBounds().min + gameCamera.GetViewSize() * 0.5f);

            _effectModule.PlayCameraEffect(EffectDefine.ClickScreenEffect, point, CameraEffectDepthDefine.Top, true);
        }

        private void DispatchEvent(Action eventAction)
        {
            // An event with no subscribers is null, so the check avoids a NullReferenceException.
            if (eventAction != null)
            {
                eventAction();
            }
        }

        public event Action PressJumpEvent;
        public event Action ReleaseJumpEvent;
        public event Action PressAttackEvent;
        public event Action ReleaseAttackEvent;

        public override void OnKeyDown(KeyboardInfo keyInfo)
        {
            if (keyInfo.GetIsModifier()) return;
            // Modifier keys are filtered out above; jump is tested before attack, so a key bound
            // to both only presses jump.
            if (HotKeyModule.IsGameKeyByAction(HotKeyActionDefine.Jump, keyInfo.DownKey))
            {
                DispatchEvent(PressJumpEvent);
                return;
            }

            if (HotKeyModule.IsGameKeyByAction(HotKeyActionDefine.Attack, keyInfo.DownKey))
            {
                DispatchEvent(PressAttackEvent);
                return;
            }
        }

        public override void OnKeyUp(KeyboardInfo keyInfo)
        {
            if (keyInfo.GetIsModifier()) return;
            if (HotKeyModule.IsGameKeyByAction(HotKeyActionDefine.Jump, keyInfo.UpKey))
            {
                DispatchEvent(ReleaseJumpEvent);
                return;
            }
        }

        public void OnUp(Vector2 point, int fingerIndex)
        {
            if (point.x > Screen.width / 2f)
            {
                DispatchEvent(ReleaseJumpEvent);
                return;
            }
            DispatchEvent(ReleaseAttackEvent);
        }

        public void OnTap(Vector2 point)
        {
        }

        protected override void OnLeaveState(GameStateDefine nextState)
        {
            base.OnLeaveState(nextState);
            // Also removed here because the state can be left while the player is still alive.
            _mainPlayer.DieCompleteEvent -= OnDieComplete;
            GameManager.GetInstance().GetModule<PlayerControlModule>().UnRegister(this);
        }

        public int GetControlMode()
        {
            return 0;
        }
    }
}
