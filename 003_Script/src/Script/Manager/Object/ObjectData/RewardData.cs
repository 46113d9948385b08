/*
 * Serializable collidable object data subtype adding no members of its own.
 */
namespace Script.Manager.Object.ObjectData
{
    [System.Serializable]
    public class RewardData : CollidableObjectData
    {
    }
}
