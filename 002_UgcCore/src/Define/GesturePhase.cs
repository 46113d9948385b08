/*
 * Start, in-progress and end phases passed to gesture callbacks.
 */
#pragma warning disable CS1591
namespace UgcCore.Define
{
    public enum GesturePhase
    {
        GesturePhaseStart = 0,
        GesturePhaseProcess = 1,
        GesturePhaseEnd = 2
    }
}
