/*
 * Three color modes numbered zero to two; None is zero, the default value.
 */
namespace Script.Manager.Object.ObjectLogic.UgcBlock
{
    public enum ColorMode
    {
        None,
        SingleColor,
        MultiColor,
    }
}
