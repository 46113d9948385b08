#pragma warning disable CS1591
namespace UgcCore.GestureExecutor
{
    /// <summary>
    /// Specifies distance unit.
    /// </summary>
    public enum DistanceUnit
    {
        /// <summary>
        /// Units in which gesture distances can be given.
        /// </summary>
        Pixels,
        Inches,
        Centimeters
    }
}
