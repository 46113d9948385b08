/*
 * Serializable collidable object data that stores a voice file name.
 */
namespace Script.Manager.Object.ObjectData
{
    [System.Serializable]
    public class VoiceData : CollidableObjectData
    {
        public string VoiceFileName;
    }
}
