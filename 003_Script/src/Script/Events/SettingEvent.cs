/*
 * Data-free event whose defined name reports that a setting changed.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class SettingEvent : CommonEvent
    {
        public const string SettingChanged = "setting_changed";

        public SettingEvent(string eventName) : base(eventName)
        {
        }
    }
}
