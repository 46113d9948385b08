/*
 * Data-free event whose defined name asks listeners to close the remote level list panel.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class RemoteLevelListPanelEvent : CommonEvent
    {
        public const string CloseRemoteLevelListPanel = "close_remote_level_list_panel";
        
        public RemoteLevelListPanelEvent(string eventName) : base(eventName)
        {
        }
    }
}
