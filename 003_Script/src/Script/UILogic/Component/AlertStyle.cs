/*
 * Two alert looks; Default is zero, so an unset value selects it.
 */
namespace Script.UILogic.Component
{
    public enum AlertStyle
    {
        Default,
        White,
    }
}
