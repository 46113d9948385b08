/*
 * Finger motion lifecycle: none, started, updated or ended.
 */
#pragma warning disable CS1591
namespace UgcCore.GestureExecutor.Finger_Event_Detectors
{
    internal enum FingerMotionPhase
    {
        None,
        Started,
        Updated,
        Ended
    }
}
