/*
 * Input executor whose gesture callbacks go to a replaceable IGestureHandler.
 */
using UgcCore.IOInput;
#pragma warning disable CS1591

namespace UgcCore.Interfaces
{
    public interface IGestureExecutor : IIOInputExecutor
    {
        void UpdateGestureHandler(IGestureHandler gestureHandler);
    }
}
