namespace Script.UI
{
    /// <summary>
    /// UI层级定义
    /// </summary>
    public enum UILayerDefine
    {
        /// <summary>
        /// 纯背景，无交互无弹出
        /// </summary>
        Bottom,
        /// <summary>
        /// 主界面
        /// </summary>
        MainUI,
        /// <summary>
        /// 弹出信息框
        /// </summary>
        Window,
        /// <summary>
        /// 说话框、提示信息等
        /// </summary>
        Alert,
        /// <summary>
        /// 测试显示
        /// </summary>
        Top,
    }
}
