/*
 * Opens or closes the resource panel by name; called with no argument, the constructor uses the
 * same text as OpenResourcePanel.
 */
using UgcCore.EventCore;

namespace Script.Events
{
    public class ResourcePanelEvent : CoreEvent
    {
        public static string OpenResourcePanel = "open_resource_panel";
        public static string CloseResourcePanel = "close_resource_panel";
        
        public ResourcePanelEvent(string eventName = "open_resource_panel") : base(eventName)
        {
        }
    }
}
