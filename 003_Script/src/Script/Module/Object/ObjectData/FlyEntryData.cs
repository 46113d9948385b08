/*
 * Serializable collidable data type whose fields all come from CollidableObjectData.
 */
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using Script.Module.Object.ObjectLogic;
using Script.Module.Stage;


namespace Script.Module.Object.ObjectData
{
    [global::System.Serializable]
    public class FlyEntryData : CollidableObjectData
    {
    }
}
