namespace Script.UILogic.RemoteLevel
{
    /// <summary>
    /// List type codes of the player's own tabs, sent and compared as plain ints like
    /// RemoteLevelType and numbered after it, so a reply for one list never fills another.
    /// </summary>
    public class SearchCarefullyType
    {
        public const int RECENT_PLAYED = 9;//最近玩过
        public const int KEEP = 10;//我点赞的
        public const int UPLOAD_OVER = 11;//已上传
    }
}
