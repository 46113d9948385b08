/*
 * Finger hover phases: none, entering or exiting.
 */
#pragma warning disable CS1591
namespace UgcCore.GestureExecutor.Finger_Event_Detectors
{
    internal enum FingerHoverPhase
    {
        None,
        Enter,
        Exit
    }
}
