/*
 * Screen orientations: portrait, two landscape sides, or automatic.
 */
#pragma warning disable CS1591
namespace UgcCore.Define
{
    public enum OrientationType
    {
        Portrait,
        LandscapeLeft,
        LandscapeRight,
        Auto
    }
}
