/*
 * Contract for a player-shop list item, with its Status typed by the enum below, where Normal is 0
 * and OffShelves is 1.
 */
namespace Script.UILogic.PlayerShop
{
    public interface IPlayerShopItemData
    {
        long Id { get; set; }
        string Thumb { get; set; }
        string Name { get; set; }
        ShopItemStatus Status { get; set; }
        bool IsPurchased { get; set; }
        int PurchasedNum { get; set; }

        string Desc { get; set; }
    }

    public enum ShopItemStatus {
        /// <summary>
        /// 正常状态
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 下架状态
        /// </summary>
        OffShelves = 1,
    }
}
