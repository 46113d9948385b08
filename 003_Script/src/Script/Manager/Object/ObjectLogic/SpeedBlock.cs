/*
 * Raises the player's speed level once per activation, when the player crosses the block's centre.
 * Play state, or restoring to play, arms the block, and a fixed-update callback registered in
 * ContentUpdated then watches the player's x. Edit state, restoring to edit, or Destroy disarm it.
 */
using DG.Tweening;
using PhysicsProject;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.GameAudio;
using Script.Manager.Object.ObjectData;
using Script.Module.Object.ObjectData;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore;
using UgcCore.TimerCore;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class SpeedBlock: EditObject, IRestorable, IReviveRestore
    {
        private bool _isActive;

        public SpeedBlock(Manager.Object.ObjectData.SpeedBlockData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            Timer.AddFixedUpdateEvent(FixedUpdate);
        }

        /// <summary>
        /// Runs every fixed step but does nothing unless the block is armed.
        /// </summary>
        private void FixedUpdate(float obj)
        {
            if (_isActive)
            {
                // The block's right edge, its center x plus half its width.
                var rightEdge = GetPosition().x + GetHalfSize().x;
                // Example: centre 10 with half width 1 gives a right edge of 11. A player at 10.5
                // triggers the speed change, while a player first seen at 11.2 only disarms the
                // block.
                if (PlayerController.instance.transform.position.x > rightEdge)
                {
                    _isActive = false;
                }
                else if (PlayerController.instance.transform.position.x > GetPosition().x)
                {
                    _isActive = false;
                    // The configured speed level is passed to the player as its integer value.
                    ObjectManager.GetInstance().GetPlayer().SetPlayerSpeedLevel((int)GetSpeedLevel());
                }
            }
        }

        public SpeedLevel GetSpeedLevel()
        {
            return GetConfigData<PhysicsSpeedBlockSettings>().speedLevel;
        }

        public override int GetLayerIndex()
        {
            // Always reports layer 0, whatever the object data says.
            return 0;
        }

        public override void Destroy()
        {
            base.Destroy();
            _isActive = false;
            Timer.RemoveUpdateEvent(FixedUpdate);
        }

        public void RestoreToEdit()
        {
            _isActive = false;
        }

        public void RestoreToPlay()
        {
            // Re-arms the block so it can trigger again after a restore.
            _isActive = true;
        }

        /// <summary>
        /// Always reports frame 0.
        /// </summary>
        public int GetTriggeredFrame()
        {
            return 0;
        }

        protected override void EnterPlayState()
        {
            _isActive = true;
        }

        protected override void EnterEditState()
        {
            _isActive = false;
        }

        public override bool CanGroup()
        {
            return false;
        }
    }
}
