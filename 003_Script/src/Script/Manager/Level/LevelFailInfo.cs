using Script.Manager.Level.LevelLoader;
using UgcCore;

namespace Script.Manager.Level
{
    /// <summary>
    /// 失败结算所需要的数据
    /// </summary>
    public class LevelFailInfo
    {
        /// <summary>
        /// How far the player got before failing.
        /// </summary>
        public float Progress; // 失败进度
        public float Distance; // 失败的时候，走的距离
    }
}
