/*
 * Collidable object whose physics is handled by a PhysicsItemDamager component, added when its
 * content is built. Edit and play state changes, and the IRestorable restore calls, are passed on
 * to that component. In game play, a view controller turns the sprite animation on or off and
 * tells the component when the content becomes visible or hidden. While the game is in edit state,
 * each relocation records the container position as the component's start position.
 */
using System;
using Script.Events;
using Script.Interfaces;
using Script.Manager;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Object.ObjectRenderer;
using Script.Module.Object.ObjectData;
using Script.UILogic.Component;
using UgcCore;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Script.Module.Object.ObjectLogic
{
    public class Damager : CollidableObject,IRestorable
    {
        private PhysicsItemDamager _physicsDamager;
        public Damager(CollidableObjectData data) : base(data)
        {
        }

        private ObjectViewController _viewController;
        private SpriteFrameAnimation _spriteFrameAnimation;
        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // Every later state hook uses _physicsDamager, so this must run first.
            _physicsDamager = _container.gameObject.AddComponent<PhysicsItemDamager>();
            InitCollider(_physicsDamager.boxCollider);
            _physicsDamager.Init(this);
            _collider = _container.GetComponent<BoxCollider>();
        }
        

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsDamager.OnEnterPlayState();
        }

        protected override void EnterGamePlayState()
        {
            base.EnterGamePlayState();
            _spriteFrameAnimation = _content.GetComponent<SpriteFrameAnimation>();
            // The view controller is added once and reused on later entries into game play, so the
            // visibility handler is not subscribed again.
            if(!_viewController)
            {
                _viewController = _content.AddComponent<ObjectViewController>();
                _viewController.OnVisibleEvent += OnContentVisible;
            }
        }

        private void OnContentVisible(bool obj)
        {
            // Content without a SpriteFrameAnimation returns here, so the component is never told
            // about visibility changes.
            if(!_spriteFrameAnimation)
                return;
            _spriteFrameAnimation.enabled = obj;
            if (obj)
            {
                _spriteFrameAnimation.Play();
                _physicsDamager.OnBecameVisible();
            }            
            else
            {
                _spriteFrameAnimation.Stop();
                _physicsDamager.OnBecameInvisible();
            }                
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsDamager.OnEnterEditState();
        }

        protected override void OnLocated()
        {
            base.OnLocated();
            // Only placement in edit state updates the start position, so moves during play leave
            // it unchanged.
            if(GameManager.GetInstance().GetCurrentState() == GameStateDefine.Edit)
            {
                _physicsDamager.SetStartPosition(_container.transform.position);
            }            
        }

        public void RestoreToEdit()
        {
            _physicsDamager.OnEnterEditState();
        }

        public void RestoreToPlay()
        {
            _physicsDamager.OnEnterPlayState();
        }
    }
}
