/*
 * Adds a combat entry trigger in shootout mode, using its own box collider sized from the object
 * data. Its physics component is active only in play, or when restored to play. The object cannot
 * be grouped.
 */
using Script.GameEditor.EditorAction;
using Script.GameEditor.EditTool;
using Script.GameEditor;
using Script.Interfaces;
using Script.Manager;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Module.Object.ObjectData;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class ShootoutModeEntry : CollidableObject, IRestorable
    {
        private PhysicsItemCombatEntry _physicsItemCombatEntry;
        public ShootoutModeEntry(CollidableObjectData objectData) : base(objectData)
        {
        }
        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // The component's box collider takes its size and centre from the object data, so the
            // base class builds no collider of its own.
            _physicsItemCombatEntry = _container.gameObject.AddComponent<PhysicsItemCombatEntry>();
            _physicsItemCombatEntry.Init(this);
            _physicsItemCombatEntry.boxCollider.size = _collidableObjectData.ColliderSize;
            _physicsItemCombatEntry.boxCollider.center = _collidableObjectData.ColliderCenter;
            // Marks this entry as the shootout mode variant for the physics component.
            _physicsItemCombatEntry.isShootoutMode = true;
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
        /// <summary>
        /// Shootout entries are kept out of object groups.
        /// </summary>
        public override bool CanGroup()
        {
            return false;
        }
    }
}
