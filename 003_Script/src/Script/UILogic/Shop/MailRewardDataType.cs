namespace Script.UILogic.Shop
{
    public enum MailRewardDataType
    {
        /// <summary>
        /// RolePart_1 to RolePart_10 count up from 1 to 10.
        /// </summary>
        CompleteRole, //完整角色
        RolePart_1, //角色部位1
        RolePart_2, //角色部位2
        RolePart_3, //角色部位3
        RolePart_4, //角色部位4
        RolePart_5, //角色部位5
        RolePart_6, //角色部位6
        RolePart_7, //角色部位7
        RolePart_8, //角色部位8
        RolePart_9, //角色部位9
        RolePart_10, //角色部位10
        /// <summary>
        /// Values are grouped by hundreds: 0 to 10 are roles, the 100s coins, the 200s diamond and
        /// vigor, the 300s material, the 400s revives.
        /// </summary>
        Coin = 101, //金币
        Diamond = 201, //钻石
        Vigor = 202, //活力
        Material= 301, //材料
        ResurrectionNum = 401, //复活次数
    }
}
