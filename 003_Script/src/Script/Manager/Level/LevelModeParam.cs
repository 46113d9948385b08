namespace Script.Manager.Level
{
    /// <summary>
    /// 关卡模式参数
    /// </summary>
    public enum LevelMode
    {
        /// <summary>
        /// None is -1; the real modes start at 0.
        /// </summary>
        None = -1,
        /// <summary>
        /// 跑酷模式
        /// </summary>
        Parkour = 0,

        /// <summary>
        /// 自由模式
        /// </summary>
        Free = 1,

        /// <summary>
        /// 射击模式
        /// </summary>
        Shooter = 2,

        /// <summary>
        /// 外部关卡
        /// </summary>
        External = 3
    }

    /// <summary>
    /// Values are powers of two, so supported modes combine with OR. None has its own bit, 1,
    /// rather than 0.
    /// </summary>
    public enum LevelModeSupport
    {
        /// <summary>
        /// 不支持任何模式
        /// </summary>
        None = 1,

        /// <summary>
        /// 跑酷
        /// </summary>
        Parkour = 2,

        /// <summary>
        /// 自由
        /// </summary>
        Free = 4,

        /// <summary>
        /// 射击
        /// </summary>
        Shooter = 8,
    }
}
