namespace Script.Module.Account
{
    /// <summary>
    /// 登陆类型
    /// </summary>
    public enum AccountLoginType
    {
        /// <summary>
        /// The negative values are the two not-logged-in states. Registered is 0, and 1 and up are
        /// login channels.
        /// </summary>
        Guest = -2,     //未登陆游客
        Null = -1,      //未登陆
        Registered = 0, //账号(已注册)

        PC_QQ = 1,      //QQ
        PC_WeiChat = 2, //微信
        QQ = 3,
        WeChat = 4,
        Telephone = 5,
        Email = 6
    }

    /// <summary>
    /// 注册的类型
    /// </summary>
    public enum AccountRegisterType
    {
        /// <summary>
        /// Starts at 1, so a default (0) value matches no member.
        /// </summary>
        Acctount = 1,
        Telephone,
        Email,
    }
}
