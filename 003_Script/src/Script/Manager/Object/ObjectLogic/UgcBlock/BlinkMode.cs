/*
 * Four blink modes for UGC blocks; FixedTime is zero and so the default.
 */
namespace Script.Manager.Object.ObjectLogic.UgcBlock
{
    public enum BlinkMode
    {
        FixedTime,
        Character,
        Music,
        Screen,
    }
}
