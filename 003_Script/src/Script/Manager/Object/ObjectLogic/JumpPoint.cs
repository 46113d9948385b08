/*
 * Adds a PhysicsItemJumpPoint with a box collider sized from the object data and records the
 * fixed-step frame on each activation. It also registers a twinkle effect on the container using
 * PhysicsTwinkleSettings from config. The component is disabled in edit state and enabled in play
 * state.
 */
using Script.Config;
using UnityEngine;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class JumpPoint : CollidableObject, IRestorable, IReviveRestore
    {
        private PhysicsItemJumpPoint _physicsItemJumpPoint;
        /// <summary>
        /// Frame of the last activation, 0 until the first one; restores do not clear it.
        /// </summary>
        private int _triggeredFrame = 0;
        public JumpPoint(Script.Module.Object.ObjectData.JumpPointData objectData) : base(objectData)
        {
        }


        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _physicsItemJumpPoint = _container.gameObject.AddComponent<PhysicsItemJumpPoint>();
            _physicsItemJumpPoint.Init(this);
            _physicsItemJumpPoint.boxCollider.size = _collidableObjectData.ColliderSize;
            _physicsItemJumpPoint.boxCollider.center = _collidableObjectData.ColliderCenter;
            _physicsItemJumpPoint.onActivate += HandleOnActivate;
            
            var cfg = GetConfigData<PhysicsTwinkleSettings>();
            // Passes the twinkle settings and the container's GameObject to the shared
            // EffectManager instance.
            PhysicsProject.EffectManager.instance.AddTwinkle(cfg, _container.gameObject);
        }
        
        private void HandleOnActivate()
        {
            _triggeredFrame = LevelTime.GetFixedCountSinceStart(); 
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        /// <summary>
        /// Adds nothing beyond the base Destroy.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemJumpPoint.enabled = false;
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemJumpPoint.enabled = true;
        }

        public void RestoreToEdit()
        {
            _physicsItemJumpPoint.enabled = false;
        }

        public void RestoreToPlay()
        {
            _physicsItemJumpPoint.enabled = false;
            // Switching off then on makes Unity run OnDisable and OnEnable, so the component's
            // enable handling runs again on restore.
            _physicsItemJumpPoint.enabled = true;
        }

        public int GetTriggeredFrame() => _triggeredFrame;
    }
}
