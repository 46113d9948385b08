#pragma warning disable CS1591
namespace UgcCore.GestureExecutor.Base
{
    /// <summary>
    /// Defines when should gestures be automatically reset.
    /// </summary>
    internal enum GestureResetMode
    {
        /// <summary>
        /// Gesture will automatically reset after it is Recognized or if Restart() is called.
        /// </summary>
        Default,

        /// <summary>
        /// Gesture will be automatically reset at the start of the next frame.
        /// </summary>
        NextFrame,

        /// <summary>
        /// Gesture will be automatically reset at the end of touch sequence (after the last finger is lifted up).
        /// </summary>
        EndOfTouchSequence
    }
}
