/*
 * Connects a PhysicsItemPlatform on the container to the platform's data and view. The component
 * is created once, with its collider sized from PlatformData, and its collision callback records
 * the fixed-step frame and plays the content's first child particle system. An
 * ObjectViewController added to the content turns the box collider on and off with visibility. The
 * component is enabled only in play state. RestoreToPlay resets the container between disabling
 * and re-enabling it, and OnLocated refreshes its start position after edits.
 */
using Script.Manager.Object.ObjectData;
using UnityEngine;
using DG.Tweening;
using Script.Manager.Level;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class Platform : CollidableObject, IRestorable, IReviveRestore
    {
        /// <summary>
        /// Protected so subclasses can reach the component, for example when overriding the virtual
        /// RestoreToEdit.
        /// </summary>
        protected PhysicsItemPlatform _physicsItemPlatform;
        private ParticleSystem _effect;

        private int _triggerFrame = 0;
        
        private Script.Manager.Object.ObjectRenderer.ObjectViewController _viewController;
        public Platform(PlatformData objectData) : base(objectData)
        {
        }
        
        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _physicsItemPlatform = _container.GetComponent<PhysicsItemPlatform>();
            // Collider size and the collision subscription are set only when the component is
            // first created.
            if (_physicsItemPlatform == null)
            {
                _physicsItemPlatform = _container.gameObject.AddComponent<PhysicsItemPlatform>();
                _physicsItemPlatform.Init(this);
                UpdateCollider();
                _physicsItemPlatform.onCollided += OnPlatform;
            }
            _effect = _content.GetComponentInChildren<ParticleSystem>();
            _viewController = _content.AddComponent<ObjectRenderer.ObjectViewController>();
            // The collider follows visibility, so a hidden platform does not collide.
            _viewController.OnVisibleEvent += OnViewVisible;
        }

        private void OnViewVisible(bool visible)
        {
            _physicsItemPlatform.boxCollider.enabled = visible;
        }
        
        private void OnPlatform()
        {
            _triggerFrame = LevelTime.GetFixedCountSinceStart(); 
            if (_effect)
            {
                _effect.Play();
            }
        }



        protected void UpdateCollider()
        {
            // GetPlatformData uses an as-cast and is null if the data is not PlatformData.
            _physicsItemPlatform.boxCollider.size = GetPlatformData().ColliderSize;
            _physicsItemPlatform.boxCollider.center = GetPlatformData().ColliderCenter;
        }

        protected override void OnLocated()
        {
            base.OnLocated();
            if (_physicsItemPlatform)
            {
                // Refreshes the component's start position after the platform is placed.
                _physicsItemPlatform.UpdateStartPosition();
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            if (_viewController)
            {
                // Unsubscribes so the view controller no longer calls into this destroyed
                // platform.
                _viewController.OnVisibleEvent -= OnViewVisible;
            }
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected PlatformData GetPlatformData() => _objectData as PlatformData;

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            if (_physicsItemPlatform)
            {
                _physicsItemPlatform.enabled = true;
            }
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemPlatform.enabled = false;
            _physicsItemPlatform.enabled = false; 
        }

        public virtual void RestoreToEdit()
        {
            _physicsItemPlatform.enabled = false;
        }

        public void RestoreToPlay()
        {
            _physicsItemPlatform.enabled = false;
            // Disabled while InitContainer resets the container, then re-enabled so the
            // component's enable handling runs on the reset position.
            InitContainer();
            _physicsItemPlatform.enabled = true;
        }

        public int GetTriggeredFrame() => _triggerFrame;
    }
}
