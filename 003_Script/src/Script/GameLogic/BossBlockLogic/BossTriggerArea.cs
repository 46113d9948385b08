/*
 * Fires a boss trigger once the player enters a rectangle placed relative to the boss. Start
 * builds the rectangle and polls the player's position on each fixed update; the first hit
 * dispatches the trigger event and unregisters the poll.
 */
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using UgcCore.TimerCore;
using UnityEngine;
using Script.World.Controller.Boss.Trigger;

namespace Script.GameLogic.BossBlockLogic
{
    public class BossTriggerArea : BossTriggerCheckBase
    {
        private Bounds _triggerBounds;

        private Player _player;

        public override void Start()
        {
            // Stopping first keeps a repeated Start from registering CheckArea twice.
            Stop();

            _player = ObjectManager.GetInstance().GetPlayer();

            Timer.AddFixedUpdateEvent(CheckArea);

            Vector3 triggerPos = _boss.GetPosition() + (Vector3)_data.TriggerInfo.Position;
            triggerPos.z = 0;
            _triggerBounds = new Bounds(triggerPos, _data.TriggerInfo.Size);
        }

        public BossTriggerArea(BossBlock boss) : base(boss)
        {
        }

        private void CheckArea(float obj)
        {
            Vector3 playerPos = _player.GetPosition();
            // Both the rectangle centre and the player position have z set to 0, so the player's
            // depth does not affect the check.
            playerPos.z = 0;

            if (!_triggerBounds.Contains(playerPos))
            {
                return;
            }

            DispatchTriggerEvent();
            Stop();
        }

        public override void Stop()
        {
            Timer.RemoveFixedUpdateEvent(CheckArea);
        }
    }
}
