/*
 * Data-free event named by one of two constants, for opening or closing the camera.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class PhotographEvent : CommonEvent
    {
        public const string OpenCamera = "open_camera";
        public const string CloseCamera = "close_camera";


        public PhotographEvent(string eventName) : base(eventName)
        {
        }
    }
}
