/*
 * Serializable collidable data type; its fields come from the base class.
 */
using Script.Manager.Object.ObjectData;


namespace Script.Module.Object.ObjectData
{
    [global::System.Serializable]
    public class DamageBlockData : CollidableObjectData
    {
    }
}
