using Script.UILogic.RemoteLevel;
using UgcCore.EventCore;

namespace Script.Events
{
    /// <summary>
    /// One payload for both level and music downloads, told apart by name.
    /// </summary>
    public class DownLoadRemoteLevelEvent : CoreEvent
    {
        /// <summary>
        /// List type of a level item; LocalFirst is the player's uploaded list, whose levels the
        /// player may delete.
        /// </summary>
        public enum ItemType
        {
            LocalFirst = SearchCarefullyType.UPLOAD_OVER,
        }

        public        IRemoteLevelListItem RemoteLevelItem;

        public static string DownloadRemoteLevel = "download_remote_level";
        public static string DownloadRemoteMusic = "down_load_remote_music";
        public DownLoadRemoteLevelEvent(string eventName, IRemoteLevelListItem remoteLevelInfo) : base(eventName)
        {
            RemoteLevelItem = remoteLevelInfo;
        }
    }
}
