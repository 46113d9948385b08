namespace UgcCore.GestureExecutor.Base
{
    /// <summary>
    /// Recognized and Ended share a value, so they cannot be told apart, and FailAndRetry follows
    /// at 5.
    /// </summary>
    internal enum GestureRecognitionState
    {
        //Needs to be Ready to detect new fingers from beginning
        Ready = 0,

        // Started is a possible current state
        Started,

        // Gesture is being executed, in progress
        InProgress,

        // Failed can only be previous state
        Failed, // = 3

        // Ended/Recognized is a possible current state
        Ended,

        // Ended/Recognized is a possible current state
        Recognized = Ended,

        // Retry
        FailAndRetry
    }
}
