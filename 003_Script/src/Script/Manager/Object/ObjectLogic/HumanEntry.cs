/*
 * Adds a PhysicsItemHumanEntry to the container when content loads and sizes its box collider from
 * the object data. The component is enabled only in play state, and edit/play switches and
 * restores just toggle it. The entry implements IRestorable but not IReviveRestore, keeps no
 * trigger frame and cannot be grouped.
 */
using Script.Manager.Object.ObjectData;
using Script.Manager.Level;

namespace Script.Manager.Object.ObjectLogic
{
    public class HumanEntry : CollidableObject ,Script.Interfaces.IRestorable
    {
        private PhysicsItemHumanEntry _physicsItemHumanEntry;

        public HumanEntry(Script.Module.Object.ObjectData.HumanEntryData objectData) : base(objectData)
        {
        }


        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _physicsItemHumanEntry = _container.gameObject.AddComponent<PhysicsItemHumanEntry>();
            _physicsItemHumanEntry.Init(this);
            // The collider comes from the component, which is why NeedCreateCollider returns
            // false.
            _physicsItemHumanEntry.boxCollider.size = _collidableObjectData.ColliderSize;
            _physicsItemHumanEntry.boxCollider.center = _collidableObjectData.ColliderCenter;
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemHumanEntry.enabled = true;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemHumanEntry.enabled = false;
        }

        public void RestoreToEdit()
        {
            _physicsItemHumanEntry.enabled = false;
        }

        public void RestoreToPlay()
        {
            // Set straight to true without first switching off, so if the component is already
            // enabled Unity does not call OnEnable again.
            _physicsItemHumanEntry.enabled = true;
        }

        public override bool CanGroup() => false;

    }
}
