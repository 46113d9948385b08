/*
 * A plain solid block on the "Ground" layer that uses the physics controller's default physic
 * material. Its collider is on only in play and off in edit.
 */
using Script.Manager.Object.ObjectData;
using UnityEngine;
using UnityEngine.Rendering;

namespace Script.Manager.Object.ObjectLogic
{
    public class Block : CollidableObject
    {
        public Block(Script.Module.Object.ObjectData.BlockData objectData) : base(objectData) {}

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _collider.enabled = true;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _collider.enabled = false;
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _collider.sharedMaterial = PhysicsController.instance.defaultPhysicMaterial;
        }

        protected override void InitContainer()
        {
            base.InitContainer();
            _container.gameObject.layer = LayerMask.NameToLayer("Ground");
        }
    }
}
