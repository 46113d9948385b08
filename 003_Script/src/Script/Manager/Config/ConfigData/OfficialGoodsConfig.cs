/*
 * Keeps the official goods list and a dictionary of the same goods keyed by ItemId, rebuilt from
 * the list in OnAfterDeserialize.
 */
using System.Collections.Generic;
using Script.UILogic.Shop;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class OfficialGoodsConfig: ConfigObject
    {
        public List<OfficialGoods> goodsList = new List<OfficialGoods>();
        public Dictionary<int,OfficialGoods> goodsDict = new Dictionary<int,OfficialGoods>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();

            goodsDict.Clear();
            foreach (var goods in goodsList)
            {
                // Keyed by ItemId, not GoodsId; two goods with the same ItemId throw here.
                goodsDict.Add(goods.ItemId, goods);
            }
        }
        
        /// <summary>
        /// Only appends to goodsList; goodsDict and GetItem see the new entry after the next
        /// OnAfterDeserialize.
        /// </summary>
        public void AddItem(OfficialGoods goods)
        {
            goodsList.Add(goods);
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for an unknown id instead of returning null.
        /// </summary>
        public OfficialGoods GetItem(int id)
        {
            return goodsDict[id];
        }
        
        public Dictionary<int, OfficialGoods> GetAllItems()
        {
            return goodsDict;
        }
        
    }

    /// <summary>
    /// Serializable goods entry holding prices in coins, diamonds and RMBRPrice, quantity and
    /// limit, discount and the shop type it belongs to.
    /// </summary>
    [System.Serializable]
    public class OfficialGoods
    {
        public int GoodsId;
        public int ItemId;
        public string ImgPath;
        public string ModelPath;
        public int ItemType;
        public string ItemName;
        public int CoinPrice;
        public int DiamondPrice;
        public int RMBRPrice;
        public int Num;
        public int LimitNum;
        public int Discount;
        public string Des;
        public ShopType ShopTypes;
        public int packageID;
    }
}
