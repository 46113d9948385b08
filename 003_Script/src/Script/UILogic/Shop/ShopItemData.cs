/*
 * A plain data holder for one shop entry. Every member is a settable auto-property. isHas starts
 * false and is later set by ShopClothesItem.SetIsHasData, based on the owned id list.
 */
using Script.Interfaces;

namespace Script.UILogic.Shop
{
    public class ShopItemData : IShopItemData
    {
        public int Id { get; set; }
        public int GoodsId { get; set; }
        public int ItemId { get; set; }
        public string ThumbPath { get; set; }
        public string ModelPath { get; set; }
        public int ItemType { get; set; } 
        public string Name { get; set; }  
        public int CoinPrice { get; set; }
        public int DiamondPrice { get; set; }
        public int RMBPrice { get; set; }
        public int Num { get; set; }
        public int LimitNum { get; set; }
        public int DisNum { get; set; }
        public string Desc { get; set; }
        public int IsCanFit { get; set; }
        public bool NeedSlot { get; set; }
        public string SlotName { get; set; }
        public ShopType ShopTypes { get; set; }
        public bool isHas { get; set; } = false;
    }
}
