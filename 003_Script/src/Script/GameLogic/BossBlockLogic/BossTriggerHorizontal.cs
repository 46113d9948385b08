/*
 * Fires a boss trigger when the boss's height lies between the player's height at Start and the
 * player's current height. A 0.5 second delay, reused across Starts, arms a check that runs on
 * each fixed update. The check either dispatches the event or gives up once the player is right of
 * the boss, and stops in both cases.
 */
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using UgcCore.TimerCore;
using UnityEngine;
using Script.World.Controller.Boss.Trigger;

namespace Script.GameLogic.BossBlockLogic
{
    public class BossTriggerHorizontal : BossTriggerCheckBase
    {
        private float _lastY = 0;

        private TimerDelay _timerDelay;

        private Player _player;
        public override void Start()
        {
            Stop();

            _player = ObjectManager.GetInstance().GetPlayer();
            // _lastY is recorded only here, so every later check compares against the height at
            // Start.
            _lastY = _player.GetPosition().y;

            if (_timerDelay == null)
            {
                _timerDelay = new TimerDelay(0.5f, () =>
                {
                    Timer.AddFixedUpdateEvent(CheckHorizontal);
                });
            }

            _timerDelay.Stop();
            _timerDelay.Start();
        }

        public BossTriggerHorizontal(BossBlock boss) : base(boss)
        {
        }

        private void CheckHorizontal(float obj)
        {

            float yMin = Mathf.Min(_lastY, _player.GetPosition().y);
            float yMax = Mathf.Max(_lastY, _player.GetPosition().y);

            float bossy = _boss.GetPosition().y;

            // The range is half-open. With _lastY 2 and player y 5, a boss at y 2 or 3 matches,
            // but a boss at y 5 does not.
            if (bossy >= yMin && bossy < yMax)
            {
                // 检查主角X位置是否已经越过boss
                if (PlayerController.instance.transform.position.x > _boss.GetPosition().x + _boss.GetHalfSize().x)
                {
                    Stop();
                    return;
                }

                DispatchTriggerEvent();
                Stop();
            }
        }

        public override void Stop()
        {
            Timer.RemoveFixedUpdateEvent(CheckHorizontal);
            _timerDelay?.Stop();
        }
    }
}
