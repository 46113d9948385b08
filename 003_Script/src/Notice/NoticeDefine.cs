/*
 * Enumerates notice languages, numbered from 0, and notice types, which start at 1, so 0 names no
 * type.
 */
namespace Notice
{
    public enum NoticeLanuage
    {
        Chinese = 0,
        English = 1,
    }

    public enum NoticeType
    {
        /// <summary>
        /// 游戏公告
        /// </summary>
        GameAnnouncement = 1,

        /// <summary>
        /// 停服公告
        /// </summary>
        ServerDownAnnouncement = 2,
    }
}
