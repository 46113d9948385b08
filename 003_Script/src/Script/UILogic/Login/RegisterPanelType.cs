namespace Script.UILogic.Login
{
    public enum RegisterPanelType
    {
        /// <summary>
        /// 账号注册
        /// </summary>
        Register,
        /// <summary>
        /// 账号绑定
        /// </summary>
        Bind,
    }
}
