using Script.Manager.Object.ObjectData;


namespace Script.Module.Object.ObjectData
{
    [System.Serializable]
    public class CombatExitData : CollidableObjectData
    {
    }
}
