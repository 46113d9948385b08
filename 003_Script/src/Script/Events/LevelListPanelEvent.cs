/*
 * Data-free event whose defined name asks listeners to close the level list panel.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class LevelListPanelEvent : CommonEvent
    {
        public const string CloseLevelListPanel = "close_level_list_panel";
        
        public LevelListPanelEvent(string eventName) : base(eventName)
        {
        }
    }
}
