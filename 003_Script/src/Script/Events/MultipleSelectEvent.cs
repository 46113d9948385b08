/*
 * Data-free multiple selection event named by one of three constants, for entering, completing or
 * leaving a selection.
 */
using UgcCore.EventCore;

namespace Script.Events
{
    public class MultipleSelectEvent : CoreEvent
    {
        public const string EnterMultipleSelect = "enter_multiple_select";
        public const string MultiSelectComplete = "multi_select";
        public const string MultiSelectLeave = "multi_cancel";
        public MultipleSelectEvent(string eventName) : base(eventName)
        {
        }
    }
}
