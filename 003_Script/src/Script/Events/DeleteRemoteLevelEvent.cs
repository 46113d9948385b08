/*
 * Carries a remote level's info with one of four names, for showing a delete prompt or reporting a
 * successful delete, for remote and local-remote levels.
 */
using Script.Manager.Level;
using UgcCore.EventCore;

namespace Script.Events
{
    public class DeleteRemoteLevelEvent : CoreEvent
    {
        public static string ShowDeleteRemoteLevel        = "show_delete_remote_level";
        public static string DeleteRemoteLevelSuccess     = "delete_remote_level_success";
        public static string ShowDeleteLocalRemoteLevel   = "show_delete_local_remote_level";
        public static string DeleteLocalRemoteLevelSuccess= "delete_local_remote_level_success";
        
        
        public        RemoteLevelInfo RemoteLevelInfo;
        public DeleteRemoteLevelEvent(string eventName, RemoteLevelInfo remoteLevelInfo) : base(eventName)
        {
            RemoteLevelInfo = remoteLevelInfo;
        }
        
        /// <summary>
        /// Same as the first constructor with the arguments swapped; both store the info as passed.
        /// </summary>
        public DeleteRemoteLevelEvent(RemoteLevelInfo remoteLevelInfo, string eventName) : base(eventName)
        {
            RemoteLevelInfo = remoteLevelInfo;
        }
        
        /// <summary>
        /// Defaults the name to ShowDeleteRemoteLevel, so passing only the info raises the delete
        /// prompt event.
        /// </summary>
        public DeleteRemoteLevelEvent(RemoteLevelInfo remoteLevelInfo) : base(ShowDeleteRemoteLevel)
        {
            RemoteLevelInfo = remoteLevelInfo;
        }
    }
}
