/*
 * Game state for normal play. On entry it registers with PlayerControlModule and maps screen
 * touches and hotkeys onto jump and attack press and release events for subscribers, playing a
 * click effect at each touch. It follows the same input rules as the edit-play state but does not
 * watch the player's death; leaving the state unregisters it.
 */
using Script.Module.Control;
using Script.Module.Effects;
using Script.Module.System;
using UgcCore.GameApplicationCore;
using UgcCore.IOInput.KeyBoardExecutor;
using UnityEngine;

namespace Script.Manager.Game.State.GameStateImplement
{
    using Script.Interfaces;
    using System;
    /// <summary>
    /// 游戏进行的状态
    /// </summary>
    public class GameStateGamePlay : GameStateBase, IPlayGestureHandler, IPlayerController
    {
        private EffectModule _effectModule;

        protected override void OnEnterState(GameStateDefine lastState)
        {
            _effectModule = GameManager.GetInstance().GetModule<EffectModule>();

            GameManager.GetInstance().GetModule<PlayerControlModule>().Register(this);
        }

        public void OnDown(Vector2 point, int fingerIndex)
        {
            // Touches left of the screen centre press attack and all others press jump.
            bool isLeft = point.x < Screen.width / 2f;

            DispatchEvent(isLeft ? PressAttackEvent : PressJumpEvent);

            var gameCamera = GameManager.GetInstance().GetApplication().AppCamera;
            point = gameCamera.GetPositionFromScreenPoint(point);
            // The effect position is the touch's world point minus the view centre, so a touch at
            // the exact centre of the view gives (0,0).
            point -= (gameCamera.GetViewBounds().min + gameCamera.GetViewSize() * 0.5f);

            _effectModule.PlayCameraEffect(EffectDefine.ClickScreenEffect, point, CameraEffectDepthDefine.Top, true);
        }

        private void DispatchEvent(Action eventAction)
        {
            // Null when nothing has subscribed, in which case the call is skipped.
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
            // Jump wins over attack when one key matches both actions.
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
            // Touches right of the centre release jump; any other touch, including one exactly on
            // the centre line, releases attack.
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
            // Unregistering stops PlayerControlModule from routing input to this state once it is
            // left.
            GameManager.GetInstance().GetModule<PlayerControlModule>().UnRegister(this);
        }

        public int GetControlMode()
        {
            return 0;
        }
    }
}
