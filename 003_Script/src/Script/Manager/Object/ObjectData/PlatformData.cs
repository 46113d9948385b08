/*
 * Collidable object data subtype that adds no members of its own.
 */
namespace Script.Manager.Object.ObjectData
{
    public class PlatformData : CollidableObjectData
    {
    }
}
