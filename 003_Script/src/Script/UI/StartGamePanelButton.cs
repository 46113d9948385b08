namespace Script.UI
{
    /// <summary>
    /// 主界面按钮类型
    /// </summary>
    public enum StartGamePanelButton
    {
        /// <summary>
        /// Declaration order sets the values, with Account as 0.
        /// </summary>
        Account, //账户
        Adventure, //冒险
        LevelLib, //关卡库
        MyLevel, //我的存档
        DailyStage, //每日之章
        Shop, //商店
        PlayerShop, //玩家商店
        CreateLevel, //创造
        Setting, //设置
    }
}
