/*
 * Start wall piece stacked by StartWallContainer. Its container goes on the "Ground" layer with a
 * centred box collider one unit wide and deep and three units tall.
 */
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.Module.Stage.StageStartWall
{
    public class StartWall : CommonObject
    {
        public StartWall(CoreObjectData objectData) : base(objectData)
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
