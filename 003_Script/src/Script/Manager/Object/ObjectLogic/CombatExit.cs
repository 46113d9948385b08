/*
 * Adds a PhysicsItemCombatExit component to the container when content loads, hands it this object
 * and gives its box collider the stored size and center. The component is on only in play state
 * and after RestoreToPlay, and off in edit state and after RestoreToEdit.
 */
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class CombatExit : CollidableObject, IRestorable
    {
        private PhysicsItemCombatExit _physicsItemCombatExit;

        public CombatExit(CollidableObjectData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _physicsItemCombatExit = _container.gameObject.AddComponent<PhysicsItemCombatExit>();
            _physicsItemCombatExit.Init(this);
            // Sized here because NeedCreateCollider returns false, so the base class adds no
            // collider.
            _physicsItemCombatExit.boxCollider.size = _collidableObjectData.ColliderSize;
            _physicsItemCombatExit.boxCollider.center = _collidableObjectData.ColliderCenter;

        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemCombatExit.enabled = true;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemCombatExit.enabled = false;
        }

        public void RestoreToEdit()
        {
            _physicsItemCombatExit.enabled = false;
        }

        public void RestoreToPlay()
        {
            _physicsItemCombatExit.enabled = true;
        }
    }
}
