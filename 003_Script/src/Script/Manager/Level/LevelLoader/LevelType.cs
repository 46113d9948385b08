namespace Script.Manager.Level.LevelLoader
{
    /// <summary>
    /// None is -1, kept apart from the real sources numbered 0 to 2.
    /// </summary>
    public enum LevelType
    {
        /// <summary>
        /// 保证玩家创建的游戏中的关卡
        /// </summary>
        None = -1,

        /// <summary>
        /// 本地游戏中的关卡
        /// </summary>
        Local = 0,

        /// <summary>
        /// 官方关卡
        /// </summary>
        Remote = 1,

        /// <summary>
        /// 内置游戏导航关卡
        /// </summary>
        Internal = 2,

        Adventure = 3
    }
}
