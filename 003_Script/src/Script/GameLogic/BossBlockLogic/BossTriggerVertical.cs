/*
 * Fires a boss trigger when the player crosses the boss's centre x, checking from 0.5 seconds
 * after Start. On each fixed update the check stops silently if the player is already past the
 * boss's right edge, dispatches and stops if the player is past the centre, and otherwise keeps
 * polling.
 */
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using UgcCore.TimerCore;
using UnityEngine;
using Script.World.Controller.Boss.Trigger;

namespace Script.GameLogic.BossBlockLogic
{
    public class BossTriggerVertical : BossTriggerCheckBase
    {
        private float _lastX = 0;
        private TimerDelay _timerDelay;

        private Player _player;

        public override void Start()
        {
            // Clearing any earlier registration and delay first keeps only one check active per
            // Start.
            Stop();
            
            _player = ObjectManager.GetInstance().GetPlayer();
            
            if (_timerDelay == null)
            {
                _timerDelay = new TimerDelay(0.5f, () =>
                {
                    Timer.AddFixedUpdateEvent(CheckVertical);
                });
            }

            _timerDelay.Stop();
            _timerDelay.Start();

        }
        public BossTriggerVertical(BossBlock boss) : base(boss)
        {
        }

        private void CheckVertical(float obj)
        {

            // 检查主角X位置是否已经越过boss
            if (_player.GetPosition().x > _boss.GetPosition().x + _boss.GetHalfSize().x)
            {
                Stop();
                return;
            }
            // Example: boss x 10, half width 2. Player x 11 dispatches the event, while player x
            // 13 stops without dispatching.
            if (_player.GetPosition().x > _boss.GetPosition().x)
            {
                DispatchTriggerEvent();
                Stop();
                return;
            }
        }

        public override void Stop()
        {
            // Stops the pending delay as well, so a delay already started cannot arm the check after Stop.
            _timerDelay?.Stop();
            Timer.RemoveFixedUpdateEvent(CheckVertical);
        }
    }
}
