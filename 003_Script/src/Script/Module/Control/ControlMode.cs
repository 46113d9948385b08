namespace Script.Module.Control
{
    /// <summary>
    /// 控制模式
    /// </summary>
    public enum ControlMode
    {
        /// <summary>
        /// -1 means no mode is chosen. The real modes start at 0.
        /// </summary>
        None = -1,
        /// <summary>
        /// PC玩家按键
        /// </summary>
        PCFullScreen = 0,

        /// <summary>
        /// 部分触点
        /// </summary>
        Right = 1,

        /// <summary>
        /// 全屏触点
        /// </summary>
        MobileFullScreen = 2,

        /// <summary>
        /// 摇杆
        /// </summary>
        JoyStick = 3,
    }

}
