/*
 * Contract for one shop item record. It exposes properties for ids, display paths, name,
 * description, three prices, counts, fit and slot settings, shop type and ownership. Every member
 * is a get-set property, so implementers must let callers overwrite any of them.
 */
using Script.UILogic.Shop;

namespace Script.Interfaces
{
    /// <summary>
    /// 商店单个商品数据项接口
    /// </summary>
    public interface IShopItemData
    {
        int Id
        {
            get;
            set;
        }

        int GoodsId
        {
            get;
            set;
        }

        int ItemId
        {
            get;
            set;
        }

        string ThumbPath
        {
            get;
            set;
        }

        string ModelPath
        {
            get;
            set; 
        }

        int ItemType
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Coin, diamond and RMB prices are held as three separate int properties rather than one
        /// price with a currency.
        /// </summary>
        int CoinPrice
        {
            get;
            set;
        }

        int DiamondPrice
        {
            get;
            set;
        }

        int RMBPrice
        {
            get;
            set;
        }

        int Num
        {
            get;
            set;
        }

        int LimitNum
        {
            get;
            set;
        }

        int DisNum
        {
            get;
            set;
        }

        string Desc
        {
            get;
            set;
        }

        /// <summary>
        /// IsCanFit is an int, while NeedSlot next to it is a bool.
        /// </summary>
        int IsCanFit
        {
            get;
            set;
        }

        bool NeedSlot
        {
            get;
            set;
        }

        string SlotName
        {
            get;
            set;
        }
        /// <summary>
        /// ShopType comes from the Script.UILogic.Shop namespace imported above.
        /// </summary>
        ShopType ShopTypes
        {
            get;
            set;
        }

        bool isHas
        {
            get;
            set;
        }
    }
}
