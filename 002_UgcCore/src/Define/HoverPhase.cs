/*
 * Hover phases: entering, leaving, or with no hovered object.
 */
#pragma warning disable CS1591
namespace UgcCore.Define
{
    public enum HoverPhase
    {
        Enter,
        Exit,
        Empty
    }
}
