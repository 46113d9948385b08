/*
 * Drives a flamethrower's fire particles and sound from callbacks of a PhysicsItemFlamethrower on
 * its container. ContentUpdated finds the "fire" child, creates and wires the physics component
 * once, sizes its collider from the object data and preloads the Enter sound. The component stays
 * disabled until play state. A flaming start records the fixed-step frame and plays the sound and
 * the fire; a flaming end stops the fire.
 */
using UnityEngine;
using Script.Interfaces; 
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Config;
using ConfigData = Script.Config.ConfigData;

namespace Script.Manager.Object.ObjectLogic
{
    public class Flamethrower : CollidableObject, IRestorable, IReviveRestore
    {
        private PhysicsItemFlamethrower _physicsItemFlamethrower;
        private ParticleSystem _fire;
        /// <summary>
        /// Fixed-step count at the last flaming start, returned by GetTriggeredFrame; it stays 0
        /// until the first start and restores do not clear it.
        /// </summary>
        private int _triggeredFrame = 0;

        public Flamethrower(ObjectData.CollidableObjectData data) : base(data)
        {
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemFlamethrower.enabled = true;
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            Transform fire = _content.transform.Find("fire");
            if (fire == null)
            {
                // Without a "fire" child nothing else is set up here: no physics component,
                // callbacks or sound preload.
                return;
            }
            _fire = fire.GetComponent<ParticleSystem>();
            _fire.Play(true);
            _physicsItemFlamethrower = _container.GetComponent<PhysicsItemFlamethrower>();
            // An existing component is reused, so repeated content updates neither add a second
            // one nor wire the callbacks twice.
            if (_physicsItemFlamethrower == null)
            {
                _physicsItemFlamethrower = _container.gameObject.AddComponent<PhysicsItemFlamethrower>();
                _physicsItemFlamethrower.Init(this);
                _physicsItemFlamethrower.onFlamingStart = OnFlamingStart;
                _physicsItemFlamethrower.onFlamingEnd = OnFlamingEnd;
                _physicsItemFlamethrower.ResizeCollider(_collidableObjectData.ColliderSize, _collidableObjectData.ColliderCenter);
            }
            AudioManager.GetInstance().LoadBlockEffect(_collidableObjectData.SrcId, ConfigData.BlockAudioEvent.Enter);
            // Kept off until EnterPlayState or RestoreToPlay enables it.
            _physicsItemFlamethrower.enabled = false;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemFlamethrower.enabled = false;
        }

        void OnFlamingStart()
        {
            // The frame is recorded even when there is no particle system, before the _fire check.
            _triggeredFrame = LevelTime.GetFixedCountSinceStart();
            if (_fire)
            {
                AudioManager.GetInstance().PlayBlockEffect(_collidableObjectData.SrcId, ConfigData.BlockAudioEvent.Enter);
                _fire.Play();
            }
        }

        void OnFlamingEnd()
        {
            if (_fire)
            {
                _fire.Stop();
            }
        }


        public void RestoreToEdit()
        {
            _physicsItemFlamethrower.enabled = false;
        }

        public void RestoreToPlay()
        {
            // Switching off then on makes Unity run the component's OnDisable and OnEnable, so its
            // enable handling runs again for the restored play.
            _physicsItemFlamethrower.enabled = false;
            _physicsItemFlamethrower.enabled = true;
        }

        public int GetTriggeredFrame() => _triggeredFrame;

    }
}
