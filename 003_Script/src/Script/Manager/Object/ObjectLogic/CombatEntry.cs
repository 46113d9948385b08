/*
 * Adds a PhysicsItemCombatEntry component to the container when content loads, hands it this
 * object and sizes its box collider from the object data. The component is enabled only in play
 * state. The restore methods toggle it the same way as the state changes. The object also refuses
 * to join groups.
 */
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class CombatEntry : CollidableObject, IRestorable
    {
        private PhysicsItemCombatEntry _physicsItemCombatEntry;

        public CombatEntry(CollidableObjectData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _physicsItemCombatEntry = _container.gameObject.AddComponent<PhysicsItemCombatEntry>();
            _physicsItemCombatEntry.Init(this);
            // Sized here because NeedCreateCollider returns false, so the base class creates no
            // BoxCollider of its own.
            _physicsItemCombatEntry.boxCollider.size = _collidableObjectData.ColliderSize;
            _physicsItemCombatEntry.boxCollider.center = _collidableObjectData.ColliderCenter;
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemCombatEntry.enabled = true;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemCombatEntry.enabled = false;
        }

        public void RestoreToEdit()
        {
            _physicsItemCombatEntry.enabled = false;
        }

        public void RestoreToPlay()
        {
            _physicsItemCombatEntry.enabled = true;
        }
        
        public override bool CanGroup()
        {
            return false;
        }
    }
}
