/*
 * Runs a falling giant rock whose PhysicsItemGiantRock reports activation and collision back here.
 * Activation sets animator state 1 and records the frame. After the configured startDelay, or at
 * once when it is zero or less, it plays the falling sound, tells the component to Move and sets
 * state 2. A collision plays the boom particles, sets state 0 and plays the landing sound.
 * Restores cancel a pending delayed move, reset the container and apply animator state 1 at once.
 * The physics component is enabled only in play state.
 */
using Script.Module.Object.ObjectData;
using UnityEngine;
using Script.Config;
using Script.Interfaces;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using UgcCore.TimerCore;
using ConfigData = Script.Config.ConfigData;

namespace Script.Manager.Object.ObjectLogic
{
    public class GiantBlock : CollidableObject, IRestorable, IReviveRestore
    {
        private PhysicsItemGiantRock _physicsItemGiantRock;
        private ParticleSystem _boom;
        private int _triggeredFrame = 0;
        /// <summary>
        /// Pending delayed move; it is stopped before being replaced and on each restore, so a rock
        /// reset during the delay does not start moving afterwards.
        /// </summary>
        private TimerDelay _moveDelay;
        private float delta;

        public GiantBlock(GiantBlockData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            Transform boom = _content.transform.Find("boom");
            // The boom effect is optional; OnCollided checks it before playing.
            if (boom)
            {
                _boom = boom.GetComponent<ParticleSystem>();
            }
            _physicsItemGiantRock = _container.GetComponent<PhysicsItemGiantRock>();
            // Callbacks and collider size are set only when the component is first created, so
            // they are not wired twice.
            if (_physicsItemGiantRock == null)
            {
                _physicsItemGiantRock = _container.gameObject.AddComponent<PhysicsItemGiantRock>();
                _physicsItemGiantRock.Init(this);
                _physicsItemGiantRock.ResizeCollider(_collidableObjectData.ColliderSize, _collidableObjectData.ColliderCenter);
                _physicsItemGiantRock.onActivate = OnActivate;
                _physicsItemGiantRock.onCollided = OnCollided;
            }

            _physicsItemGiantRock.enabled = false;
            // Preloads both sounds that OnMove and OnCollided play later.
            AudioManager.GetInstance().LoadBlockEffect(_collidableObjectData.SrcId, ConfigData.BlockAudioEvent.Down);
            AudioManager.GetInstance().LoadBlockEffect(_collidableObjectData.SrcId, ConfigData.BlockAudioEvent.Falling);
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemGiantRock.enabled = true;
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemGiantRock.enabled = false;
        }


        private void OnActivate()
        {
            SetAnimatorState(1);
            _triggeredFrame = LevelTime.GetFixedCountSinceStart();
            float startDelay = GetConfigData<PhysicsGiantRockSettings>().startDelay;
            // With startDelay 0.5, OnMove runs 0.5 s later through TimerDelay; with 0 or a
            // negative value it runs inside this call.
            if (startDelay > 0) 
            {
                // Stops an earlier timer so a second activation within the delay does not cause
                // two moves.
                _moveDelay?.Stop();
                _moveDelay = new TimerDelay(startDelay, OnMove);
                _moveDelay.Start();
            } 
            else 
            {
                OnMove();
            }
        }

        void OnMove()
        {
            AudioManager.GetInstance().PlayBlockEffect(_collidableObjectData.SrcId, ConfigData.BlockAudioEvent.Falling);
            _physicsItemGiantRock.Move();
            SetAnimatorState(2);
        }


        private void OnCollided()
        {
            if (_boom)
            {
                _boom.Play();
            }

            SetAnimatorState(0);
            AudioManager.GetInstance().PlayBlockEffect(_collidableObjectData.SrcId, ConfigData.BlockAudioEvent.Down);
        }

        public void RestoreToEdit()
        {
            _moveDelay?.Stop();
            _physicsItemGiantRock.enabled = false;
            InitContainer();
            if (_animator != null)
            {
                SetAnimatorState(1);
                // Update(0f) applies state 1 now rather than on the next frame.
                _animator.Update(0f);
            }
        }

        public void RestoreToPlay()
        {
            _moveDelay?.Stop();
            // Disabled while InitContainer resets the container, then re-enabled so the
            // component's enable handling runs on the reset position.
            _physicsItemGiantRock.enabled = false; 
            InitContainer();
            _physicsItemGiantRock.enabled = true;
            if (_animator != null)
            {
                SetAnimatorState(1);
                _animator.Update(0f);
            }
        }

        public int GetTriggeredFrame() => _triggeredFrame;
    }
}
