/*
 * A boss physics item that can be attacked, hurts the player on contact and, after each hit it
 * takes, ignores damage until 0.3 s of fixed steps have passed. Awake marks it attackable, puts it
 * on the "Ignore CapsuleCast" layer and adds the BoxCollider that OnEnable and OnDisable switch on
 * and off. Init takes the team from PhysicsBossSettings. TakeDamage passes to the base, raises
 * BeHitEvent with the power and clears _canBeAttacked, which FixedUpdate sets again.
 */
using System;
using PhysicsProject.Scripts.ScriptableObjects;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace PhysicsProject.Scripts.Physics
{
    public class PhysicsItemBoss : PhysicsItemBase
    {
        private float secondBounceDist;
        public BoxCollider boxCollider;
        public event Action<float> BeHitEvent;
        
        private void Awake()
        {
            this.isAttackable= true;
            _canBeAttacked = true;
            this.gameObject.layer = LayerMask.NameToLayer("Ignore CapsuleCast");
            boxCollider =this.gameObject.AddComponent<BoxCollider>();
        }

        public override void Init(CoreObject coreObject)
        {
            base.Init(coreObject);
            teamId = coreObject.GetConfigData<PhysicsBossSettings>().TeamId;
        }

        private void OnCollisionEnter(Collision collision)
        {
            // Only a collider tagged Player is hurt, through PlayerController's shared instance.
            if(!collision.collider.CompareTag("Player")) return;
            PlayerController.instance.TakeDamage(this.transform);
        }

        private float _beAttackedDuration = 0.3f;

        private float _attackTimeElapse;

        private bool _canBeAttacked;
        private void FixedUpdate()
        {
            if (!_canBeAttacked)
            {
                _attackTimeElapse += Time.fixedDeltaTime;
                // The elapsed time must exceed 0.3 s; it then starts again from zero for the next
                // hit.
                if (_attackTimeElapse > _beAttackedDuration)
                {
                    _attackTimeElapse -= Time.fixedDeltaTime;
                    _canBeAttacked = true;
                    _attackTimeElapse = 0;
                }
            }
        }

        public override void TakeDamage(float power = 0)
        {
            // Hits during the cooldown are dropped, so neither the base nor BeHitEvent sees them.
            if(!_canBeAttacked)
                return;
            base.TakeDamage(power);
            BeHitEvent?.Invoke(power);
            _canBeAttacked = false;
        }

        private void OnDisable()
        {
            boxCollider.enabled = false;
        }

        private void OnEnable()
        {
            boxCollider.enabled = true;
        }
    }
}
