/*
 * Carries a remote level list item under a name for playing a remote level, playing a daily level,
 * or reporting a remote level download; the names are static fields, not constants.
 */
using Script.UILogic.RemoteLevel;
using UgcCore.EventCore;

namespace Script.Events
{
    public class PlayRemoteLevelEvent : CoreEvent
    {
        public static string            PlayRemoteLevel     = "play_remote_level";
        public static string            PlayDailyLevel      = "play_daily_level";
        public static string            RemoteLevelDownloaded     = "remote_level_downloaded";
        public        IRemoteLevelListItem RemoteLevelItem;

	    public PlayRemoteLevelEvent(string eventName, IRemoteLevelListItem remoteLevelInfo) : base(eventName)
        {
            RemoteLevelItem = remoteLevelInfo;
        }
    }
}
