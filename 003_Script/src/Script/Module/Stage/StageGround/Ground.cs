/*
 * Ground tile object. Its container is put on the "Ground" layer and given a box collider centred
 * on it, one unit wide and deep and three units tall.
 */
using UnityEngine;
using Script.Manager.Config;
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UgcCore.ResourcesCore;


namespace Script.Module.Stage.StageGround
{
    internal class Ground : CommonObject
    {
        public Ground(GroundObjectData objectData) : base(objectData)
        {
        }

        protected override void InitContainer()
        {
            base.InitContainer();
            _container.gameObject.layer = LayerMask.NameToLayer("Ground");
            var box = _container.gameObject.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 0, 0);
            box.size = new Vector3(1f, 3f, 1f);
        }
    }
}
