
namespace Script.Manager.Level
{
    /// <summary>
    /// Empty is 0, so an unset create type reads as Empty.
    /// </summary>
    public enum LevelCreateType
    {
        /// <summary>
        /// 创建空白关卡
        /// </summary>
        Empty = 0,

        /// <summary>
        /// 创建音乐自动生成关卡
        /// </summary>
        ByMusic = 1,
    }
}
