namespace Script.UILogic.Component
{
    /// <summary>
    /// 弹窗类型
    /// </summary>
    public enum AlertShowType
    {
        /// <summary>
        /// Default value, 0, shows both OK and Cancel.
        /// </summary>
        OK_Cancel,
        Return,
    }
}
