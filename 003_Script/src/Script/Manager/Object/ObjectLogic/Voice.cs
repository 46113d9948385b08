/*
 * Collidable block whose collider is made a trigger and which attaches a PhysicsItemVoice set up
 * with the block's source id; it cannot be grouped.
 */
using Script.Manager.Object.ObjectData;

namespace Script.Manager.Object.ObjectLogic
{
    public class Voice : CollidableObject
    {
        public Voice(VoiceData objectData)
            : base(objectData)
        {

        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // A trigger collider reports overlaps without physically blocking other bodies.
            _collider.isTrigger = true;
            _container.gameObject.AddComponent<PhysicsItemVoice>().Init(GetSrcId());
        }

        public override bool CanGroup()
        {
            return false;
        }
    }
}
