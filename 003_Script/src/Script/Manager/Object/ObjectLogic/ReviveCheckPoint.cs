/*
 * Implements a revive point that, when touched during play, records the player's current state,
 * the audio playback time and a background color from the revive module, so a later revive can
 * start from them. A PhysicsItemRevivePoint added to the container reports the touch. The point
 * then disarms itself, plays its particle and switches to its second material. Edit entry, play
 * entry and the restore calls re-arm or disarm it and put back the first material.
 */
using System;
using PhysicsProject.Scripts.Physics;
using Script.Interfaces;
using Script.Manager.GameAudio;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;

using Script.Module.Object;
using Script.Module.Revive;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    /// <summary>
    /// 无尽模式的复活点
    /// </summary>
    public class ReviveCheckPoint : CollidableObject, IRestorable
    {
        /// <summary>
        /// Raised before the snapshot is taken, so a handler calling GetSavedPlayerState during the
        /// event still sees the earlier value.
        /// </summary>
        public event Action<ReviveCheckPoint> TriggerReviveEvent;
        private PhysicsItemRevivePoint _physicsItemRevive;
        private PlayerState _currentPlayerState;
        private ParticleSystem _triggerParticle;
        private float _musicTime;
        private Material _normalStateMat;
        private Material _triggeredStateMat;
        private SkinnedMeshRenderer _meshRenderer;

        public Color TriggeredBackgroundColor { get; private set; }

        public ReviveCheckPoint(CollidableObjectData objectData) : base(objectData)
        { 

        }

        /// <summary>
        /// Makes the collider a trigger and tags it. The content needs a particle system and a
        /// skinned mesh with at least two materials: index 0 is the normal look and index 1 the
        /// triggered one.
        /// </summary>
        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _collider.isTrigger = true;
            _physicsItemRevive = _container.gameObject.AddComponent<PhysicsItemRevivePoint>();
            _physicsItemRevive.TriggerEvent += OnTrigger;
            _collider.tag = "ReviveCheckPoint";
            _triggerParticle = _content.GetComponentInChildren<ParticleSystem>();
            _triggerParticle.Stop();
            _meshRenderer = _content.GetComponentInChildren<SkinnedMeshRenderer>();
            var mats = _meshRenderer.materials;
            _normalStateMat = mats[0];
            _triggeredStateMat = mats[1];
            _animator.Play("trigger");
        }

        /// <summary>
        /// Disabling both the physics component and the collider means the point fires at most once
        /// until play is entered again or restored.
        /// </summary>
        void OnTrigger()
        {
            if(TriggerReviveEvent != null)
            {
                TriggerReviveEvent(this);
            }
            _physicsItemRevive.enabled = false;
            _collider.enabled = false;
            _currentPlayerState = ObjectManager.GetInstance().GetPlayer().CurrentState;
            _triggerParticle.Play();
            _meshRenderer.material = _triggeredStateMat;
            _musicTime = AudioManager.GetInstance().GetCurrentAudioTime();
            TriggeredBackgroundColor = _gameManager.GetModule<ReviveModule>().GetTriggeredBackgroundColor();
            _animator.Play("trigger");
        }

        public PlayerState GetSavedPlayerState()
        {
            return _currentPlayerState;
        }

        /// <summary>
        /// Re-arms the point and clears the triggered look each time play starts.
        /// </summary>
        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemRevive.enabled = true;
            _collider.enabled = true;
            _triggerParticle.Stop();
            _meshRenderer.material = _normalStateMat;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemRevive.enabled = false;
            _collider.enabled = false;
            _meshRenderer.material = _normalStateMat;
        }

        public override void Destroy()
        {
            base.Destroy();
            TriggerReviveEvent = null;
        }

        public void RestoreToEdit()
        {
            _physicsItemRevive.enabled = false;
            _collider.enabled = false;
            _triggerParticle.Stop();
            _meshRenderer.material = _normalStateMat;
        }

        /// <summary>
        /// Unlike RestoreToEdit, this re-arms the point, and each component is checked for
        /// existence first.
        /// </summary>
        public void RestoreToPlay()
        {
            if (_physicsItemRevive)
            {
                _physicsItemRevive.enabled = true;
            }
            if (_collider)
            {
                _collider.enabled = true;
            }
            if (_triggerParticle)
            {
                _triggerParticle.Stop();
            }
            _meshRenderer.material = _normalStateMat;
        }

        public override bool CanGroup()
        { //检查点是通过边的距离来连接其他物体个数，自身没有固定位置，不需要吸附
            return false;
        }

        public override bool CanCopy()
        {  //重生点只需要存一个
            return false;
        }

        /// <summary>
        /// Audio time captured at the moment of triggering; zero until the point has been
        /// triggered.
        /// </summary>
        public float GetReviveMusicTime()
        {
            return _musicTime;
        }
    }
}
