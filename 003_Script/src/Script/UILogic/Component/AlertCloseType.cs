/*
 * Alert close results, OK, Cancel or Return, numbered zero to two.
 */
namespace Script.UILogic.Component
{
    public enum AlertCloseType
    {
        OK,
        Cancel,
        Return,
    }
}
