namespace UgcCore.GestureExecutor.Base
{
    /// <summary>
    /// Lifecycle of a gesture that spans several frames.
    /// </summary>
    internal enum ContinuousGesturePhase
    {
        // No gesture phase defined.
        None,

        // The gesture has started.
        Started,

        // The gesture is being updated on subsequent frames of this touch lifecycle.
        Updated,

        // The gesture has ended.
        Ended
    }
}
