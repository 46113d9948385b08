/*
 * Reports the stage scale as an integer percent, always under the StageScale name.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class StageScaleEvent : CommonEvent
    {
        public const string StageScale = "stage_scale";
        public int Percent;
        public StageScaleEvent(int percent) : base(StageScale)
        {
            Percent = percent;
        }
    }
}
