using System;
using Script.UILogic;

namespace Script.Manager.GameAudio
{
    /// <summary>
    /// Flags, so a filter can hold several sources: Internal | Remote is 5 and All is 7. None (0)
    /// has no bit set.
    /// </summary>
    [Serializable]
    [Flags]
    public enum AudioFileInfoType
    {
        None = 0,

        /// <summary>
        /// 音乐存放的路径是在Resources下
        /// </summary>
        Internal = 1, 

        /// <summary>
        /// 音乐存放的路径是在Resources外
        /// </summary>
        Custom = 2, 

        /// <summary>
        /// 音乐存放的路径是在Resources外
        /// </summary>
        Remote = 4, 

        /// <summary>
        /// 全部
        /// </summary>
        All = Internal | Custom | Remote
    }
}
