/*
 * Data for one entry in a music selection list: resource ID, display index, name, duration, path,
 * key, MD5, favorite flag and audio file type. Name, Path, Key and AudioType are read-only; the
 * rest can be set.
 */
using Script.Manager.GameAudio;

namespace Script.UILogic.MusicSelect
{
    public interface IMusicItemData
    {
        /// <summary>
        /// 资源ID
        /// </summary>
        long ResourceId { get; set; }
        /// <summary>
        /// 显示序号
        /// </summary>
        int Index { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        string Name { get; }
        /// <summary>
        /// 播放时长
        /// </summary>
        long Duration { get; set; }
        string Path { get; }
        string Key { get; }
        string MD5 { get; set; }
        bool favorite { get; set; }
        AudioFileInfoType AudioType { get; }
    }
}
