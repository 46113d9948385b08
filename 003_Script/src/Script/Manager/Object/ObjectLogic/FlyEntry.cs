/*
 * Adds a PhysicsItemFlyEntry to the container, sizes its box collider from the object data and
 * sets the content transform as its body. It records the fixed-step frame whenever the component
 * raises TriggeredEvent. Every edit/play switch and restore first resets the component, then
 * disables it for edit or enables it for play. The object cannot be grouped.
 */
using Script.Manager.Object.ObjectData;
using Script.Interfaces;
using UnityEngine; 
using Script.Manager.Level;

namespace Script.Manager.Object.ObjectLogic
{
    public class FlyEntry : CollidableObject, IRestorable, IReviveRestore
    {
        private PhysicsItemFlyEntry _physicsItemFlyEntry;
        /// <summary>
        /// Frame of the last trigger; the component's Reset does not touch it, so after a restore
        /// GetTriggeredFrame still returns the earlier trigger until a new one occurs.
        /// </summary>
        private int _frame = 0;

        public FlyEntry(CollidableObjectData objectData) : base(objectData)
        {
        }


        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _physicsItemFlyEntry = _container.gameObject.AddComponent<PhysicsItemFlyEntry>();
            _physicsItemFlyEntry.Init(this);
            _physicsItemFlyEntry.boxCollider.size = _collidableObjectData.ColliderSize;
            _physicsItemFlyEntry.boxCollider.center = _collidableObjectData.ColliderCenter;
            // The content transform is handed to the component as its body, separate from the
            // container that holds the collider.
            _physicsItemFlyEntry.SetBody(_content.transform);
            _physicsItemFlyEntry.TriggeredEvent += OnTriggered;
        }

        private void OnTriggered()
        {
            _frame = LevelTime.GetFixedCountSinceStart();
        }
        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            // Reset comes before enabling, so the component is enabled from its reset state.
            _physicsItemFlyEntry.Reset();
            _physicsItemFlyEntry.enabled = true;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemFlyEntry.Reset();
            _physicsItemFlyEntry.enabled = false;
        }

        public void RestoreToEdit()
        {
            _physicsItemFlyEntry.Reset();
            _physicsItemFlyEntry.enabled = false;
        }

        public void RestoreToPlay()
        {
            _physicsItemFlyEntry.Reset();
            _physicsItemFlyEntry.enabled = true;
        }
        
        public int GetTriggeredFrame() => _frame;

        public override bool CanGroup() => false;
    }
}
