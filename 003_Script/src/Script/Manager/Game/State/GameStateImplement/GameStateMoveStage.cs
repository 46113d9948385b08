/*
 * Game state that pans the stage as the user drags: each drag step converts the previous and
 * current screen points to world space and passes their difference to the stage.
 */
using Script.Interfaces;
using UgcCore.Define;
using UgcCore.GameApplicationCore;
using UgcCore.UICore;
using UnityEngine;

namespace Script.Manager.Game.State.GameStateImplement
{
    using Module.UI;
    /// <summary>
    /// 移动视野的游戏状态
    /// </summary>
    public class GameStateMoveStage : GameStateBase, IMoveGestureHandler
    {
        protected Vector2 _startPoint;

        private readonly GameApplication _gameApplication;

        public GameStateMoveStage()
        {
            // Captured once at construction, so GameManager's application must already exist when
            // this state is created.
            _gameApplication = GameManager.GetInstance().GetApplication();
        }

        public void OnDrag(GesturePhase phase, Vector2 startPoint, Vector2 currentPoint, Vector2 deltaPoint)
        {
            if (phase == GesturePhase.GesturePhaseStart)
            {
                _startPoint = startPoint;
                return;
            }
            if (phase == GesturePhase.GesturePhaseProcess)
            {
                // Previous minus current world point, so dragging right moves by a negative x.
                // Storing currentPoint afterwards keeps each step incremental, and other phases
                // are ignored.
                Vector2 dis = _gameApplication.AppCamera.GetPositionFromScreenPoint(_startPoint) - _gameApplication.AppCamera.GetPositionFromScreenPoint(currentPoint);
                _gameApplication.AppStage.Drag(dis);
                _startPoint = currentPoint;
                return;
            }
        }
    }
}
