/*
 * Collidable data with two float offsets, which SoundTriggerData also inherits.
 */
using Script.Manager.Object.ObjectData;
using UgcCore;


namespace Script.Module.Object.ObjectData
{
    [global::System.Serializable]
    public class BeatData : CollidableObjectData
    {
        public float offset;
        public float offsetY;
    }
}
