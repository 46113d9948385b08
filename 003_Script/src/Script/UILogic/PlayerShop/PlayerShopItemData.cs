using Script.Module.Currency;

namespace Script.UILogic.PlayerShop
{

    /// <summary>
    /// 玩法道具数据
    /// </summary>
    public class PlayerShopItemData : IPlayerShopItemData
    {
        /// <summary>
        /// 玩法道具ID
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 玩法道具缩略图
        /// </summary>
        public string Thumb { get; set; }
        
        /// <summary>
        /// 玩法道具名字
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 是否购买
        /// </summary>
        public bool IsPurchased { get; set; }
        /// <summary>
        /// 已购次数
        /// </summary>
        public int PurchasedNum { get; set; }
        /// <summary>
        /// 是否可以购买
        /// </summary>
        public bool IsLocked { get; set; }
        /// <summary>
        /// 资源url
        /// </summary>
        public string ResUrl { get; set; }

        /// <summary>
        /// 道具价格
        /// </summary>
        public int Price { get; set; }

        /// <summary>
        /// 购买类型
        /// </summary>
        public CurrencyType BuyType { get; set; }


        /// <summary>
        /// 作者
        /// </summary>
        public string Author { get; set; }

        /// <summary>
        /// 总购买量
        /// </summary>
        public int TotalPurchased { get; set; }

        public ShopItemStatus Status { get; set; }
        /// <summary>
        /// 简介
        /// </summary>
        public string Desc { get; set; }
        /// <summary>
        /// The shop code shown here never sets IsMine or Status.
        /// </summary>
        public bool IsMine { get; set; }
        public int PackageId { get; set; }
    }
}
