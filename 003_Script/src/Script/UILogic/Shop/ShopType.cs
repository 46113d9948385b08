namespace Script.UILogic.Shop
{
    public enum ShopType
    {
        /// <summary>
        /// Order sets the values Role = 0 up to OfficialRes = 4.
        /// </summary>
        Role, //角色
        clothes, //皮肤
        Coin, //金币
        Diamond, //钻石
        OfficialRes, //官方图片

    }
}
