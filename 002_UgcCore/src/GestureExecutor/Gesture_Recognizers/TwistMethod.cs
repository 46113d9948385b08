#pragma warning disable CS1591
namespace UgcCore.GestureExecutor.Gesture_Recognizers
{
    /// <summary>
    /// Ways to measure a twist angle.
    /// </summary>
    internal enum TwistMethod
    {
        // Default method - the twist angle is the same everywhere on the screen.
        Standard,

        //Allow for different twist angles on different locations of the screen, using rotation around a pivot point.
        Pivot
    }
}
