/*
 * Shows or hides the update announcement via isShow; the name defaults to UPDATEANNOUMENT, but a
 * caller may pass another.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class UpdateAnnoucementEvent : CommonEvent
    {
        public const string UPDATEANNOUMENT = "update_annoument_event";
        public bool isShow;

        public UpdateAnnoucementEvent(bool isShow, string eventName = UPDATEANNOUMENT) : base(eventName)
        {
            this.isShow = isShow;
        }
    }
}
