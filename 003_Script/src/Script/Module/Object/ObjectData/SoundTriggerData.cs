/*
 * Serializable beat data; it inherits offset and offsetY unchanged.
 */
using Script.Manager.Object.ObjectData;
using UgcCore;


namespace Script.Module.Object.ObjectData
{
    [global::System.Serializable]
    public class SoundTriggerData : BeatData
    {

    }
}
