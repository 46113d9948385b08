/*
 * Carries a float progress value for the daily stage; the constructor takes any name and stores
 * progress unchecked.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class DailyStageProgressEvent : CommonEvent
    {
        public const string ProgressEvent = "DailyStage_ProgressEvent";
        public float progress;
        public DailyStageProgressEvent(string eventName, float progress) : base(eventName)
        {
            this.progress = progress;
        }
    }
}
