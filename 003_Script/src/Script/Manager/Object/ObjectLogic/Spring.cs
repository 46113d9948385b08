/*
 * Handles a spring whose physics component reports collisions back to it. Each collision plays the
 * spring's preloaded enter sound and sets the animator state "action". The component is enabled
 * only in play.
 */
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Module.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class Spring : CollidableObject
    {
        private PhysicsItemSpring _physicsItemSpring;

        public Spring(SpringData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();

            // The component's box collider is handed to InitCollider, which is why
            // NeedCreateCollider returns false.
            _physicsItemSpring = _container.gameObject.AddComponent<PhysicsItemSpring>();
            _physicsItemSpring.Init(this);
            _physicsItemSpring.onCollided = OnCollided;
            InitCollider(_physicsItemSpring.boxCollider);
            _physicsItemSpring.enabled = false;
            // The enter sound is loaded in advance so OnCollided can play it straight away.
            AudioManager.GetInstance().LoadBlockEffect(_objectData.SrcId, BlockAudioEvent.Enter);
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            // The null check covers a state change before the content has been created.
            if (_physicsItemSpring != null)
            {
                _physicsItemSpring.enabled = true;
            }
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            if (_physicsItemSpring != null)
            {
                _physicsItemSpring.enabled = false;
            }
        }

        private void OnCollided()
        {
            AudioManager.GetInstance().PlayBlockEffect(_objectData.SrcId, BlockAudioEvent.Enter);
            SetAnimatorState("action");
        }
    }
}
