/*
 * A destructible wooden-box block. When its content is built, it adds a
 * PhysicsItemDestructibleWoodenbox component to the container and uses that component's box
 * collider as its own collider. It also subscribes to the component's destruct callback. On
 * destruction it records the fixed-step count and hides the content renderer. If a particle effect
 * exists, it plays the block's Enter sound and the effect. Edit, play and restore calls all
 * forward to the component. Placing the block while the game is in edit state stores the container
 * position as the component's start position.
 */
using UgcCore.ObjectCore.Data;
using Script.Interfaces;
using Script.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Object.ObjectData;
using Script.Module.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class DamageBlock : CollidableObject, IRestorable, IReviveRestore
    {
        
        private PhysicsItemDestructibleWoodenbox _physicsItemDestructibleWoodenbox; //动态伤害枫木箱
        
        private ParticleSystem _breakEffect;

        /// <summary>
        /// Fixed-step count from LevelTime at the moment of destruction, returned by
        /// GetTriggeredFrame; it stays 0 until a destruction happens.
        /// </summary>
        private int _frame;


        public DamageBlock(DamageBlockData objectData) : base(objectData)
        {

        }


        protected override void ContentUpdated()
        {
            base.ContentUpdated();

            // Edit, play, restore and OnLocated use this field without a null check, so they
            // depend on ContentUpdated having run first.
            _physicsItemDestructibleWoodenbox = _container.gameObject.AddComponent<PhysicsItemDestructibleWoodenbox>();
            _physicsItemDestructibleWoodenbox.Init(this);
            
            InitCollider(_physicsItemDestructibleWoodenbox.boxCollider);
            
            _physicsItemDestructibleWoodenbox.onDestruct += OnDestructed;
            
            _breakEffect = _content.GetComponentInChildren<ParticleSystem>();
            // Loads the same SrcId and Enter event that OnDestructed later plays.
            AudioManager.GetInstance().LoadBlockEffect(_collidableObjectData.SrcId, BlockAudioEvent.Enter);
        }

        private void OnDestructed()
        {
            _frame = LevelTime.GetFixedCountSinceStart();
            _content.GetComponentInChildren<Renderer>().enabled = false;
            if (_breakEffect != null)
            {
                // The sound is tied to the particle check, so content without a ParticleSystem is
                // hidden with no sound or effect.
                AudioManager.GetInstance().PlayBlockEffect(_collidableObjectData.SrcId, BlockAudioEvent.Enter);
                _breakEffect.Play();
            }
        }

        /// <summary>
        /// No collider of its own is requested; the component's box collider, passed to
        /// InitCollider in ContentUpdated, takes its place.
        /// </summary>
        protected override bool NeedCreateCollider()
        {
            return false;
        }


        protected override void EnterEditState()
        {
            base.EnterEditState();
            
            _physicsItemDestructibleWoodenbox.OnEnterEditState();
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            
            _physicsItemDestructibleWoodenbox.OnEnterPlayState();
        }


        public void RestoreToEdit()
        {
            _physicsItemDestructibleWoodenbox.OnEnterEditState();
        }

        public void RestoreToPlay()
        {
            _physicsItemDestructibleWoodenbox.OnEnterPlayState();
        }


        
        public int GetTriggeredFrame()
        {
            return _frame;
        }


        protected override void OnLocated()
        {
            base.OnLocated();
            
            // The start position is recorded only when the block is placed in edit state, so
            // placements in other states leave it unchanged.
            if(GameManager.GetInstance().GetCurrentState() == GameStateDefine.Edit)
            {
                _physicsItemDestructibleWoodenbox.SetStartPosition(_container.transform.position);
            }
        }
    }
}
