/*
 * Pinch direction reported with pinch gestures: zoom in or out.
 */
#pragma warning disable CS1591
namespace UgcCore.Define
{
    public enum PinchDirection
    {
        ZoomIn,
        ZoomOut
    }
}
