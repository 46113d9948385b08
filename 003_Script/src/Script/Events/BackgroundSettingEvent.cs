/*
 * Data-free event whose static name asks for the background setting panel to be opened.
 */
using UgcCore.EventCore;

namespace Script.Events
{
    public class BackgroundSettingEvent : CoreEvent
    {
        public static string OpenBackgroundSettingPanel = "open_background_setting_panel";
        public BackgroundSettingEvent(string eventName) : base(eventName)
        {
        }
    }
}
