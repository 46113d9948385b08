/*
 * Holds shop goods split into role, clothes, coin and diamond lists, each mirrored by a dictionary
 * keyed by ItemId. New items go through AddItem into the list that matches their ShopType.
 * OnAfterDeserialize refreshes the dictionaries from the lists, so lookups see additions only
 * after it runs. Role and clothes lookups return null for an unknown id, while coin and diamond
 * lookups throw.
 */
using System.Collections.Generic;
using Script.UILogic.Shop;
using UnityEngine;

namespace Script.Manager.Config.ConfigData 
{
    public class ShopGoodsConfigData : ConfigObject
    {
        /// <summary>
        /// 角色列表
        /// </summary>
        public List<ShopGoodsConfigItem> _shopRoleList=new List<ShopGoodsConfigItem>();
        /// <summary>
        /// Unlike the other three dictionaries this one is public, so it can be reached directly as
        /// well as through GetShopRoleDictionary.
        /// </summary>
        public Dictionary<int, ShopGoodsConfigItem> _shopRoleDictionary=new Dictionary<int, ShopGoodsConfigItem>();
        /// <summary>
        /// 服装列表
        /// </summary>
        public List<ShopGoodsConfigItem> _shopClothesList=new List<ShopGoodsConfigItem>();
        private Dictionary<int, ShopGoodsConfigItem> _shopClothesDictionary=new Dictionary<int, ShopGoodsConfigItem>();
        /// <summary>
        /// 金币列表
        /// </summary>
        public List<ShopGoodsConfigItem> _shopCoinList=new List<ShopGoodsConfigItem>();
        private Dictionary<int, ShopGoodsConfigItem> _shopCoinDictionary=new Dictionary<int, ShopGoodsConfigItem>();
        /// <summary>
        /// 钻石列表
        /// </summary>
        public List<ShopGoodsConfigItem> _shopDiamondList=new List<ShopGoodsConfigItem>();
        private Dictionary<int, ShopGoodsConfigItem> _shopDiamondDictionary=new Dictionary<int, ShopGoodsConfigItem>();
        
        /// <summary>
        /// The dictionaries are rebuilt on every deserialization; duplicate ItemIds throw on Add.
        /// </summary>
        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            _shopRoleDictionary.Clear();
            _shopClothesDictionary.Clear();
            _shopCoinDictionary.Clear();
            _shopDiamondDictionary.Clear();
            // Each list is indexed on its own, so the same ItemId may appear in several categories
            // without conflict.
            foreach (var item in _shopRoleList)
            {
                _shopRoleDictionary.Add(item.ItemId,item);
            }
            foreach (var item in _shopClothesList)
            {
                _shopClothesDictionary.Add(item.ItemId,item);
            }
            foreach (var item in _shopCoinList)
            {
                _shopCoinDictionary.Add(item.ItemId,item);
            }
            foreach (var item in _shopDiamondList)
            {
                _shopDiamondDictionary.Add(item.ItemId, item);
            }
        }

        /// <summary>
        /// Routes by ShopType into one of the four lists; any other ShopType value is not stored.
        /// No dictionary is touched here.
        /// </summary>
        public void AddItem(ShopGoodsConfigItem item)
        {
            switch (item.ShopTypes)
            {
                case ShopType.Role:
                    _shopRoleList.Add(item);
                    break;
                case ShopType.clothes:
                    _shopClothesList.Add(item);
                    break;
                case ShopType.Coin:
                    _shopCoinList.Add(item);
                    break;
                case ShopType.Diamond:
                    _shopDiamondList.Add(item);
                    break;
            }
        }

        /// <summary>
        /// TryGetValue leaves result null when the id is missing.
        /// </summary>
        public ShopGoodsConfigItem GetShopRoleDataByItemId(int id)
        {
            ShopGoodsConfigItem result;
            _shopRoleDictionary.TryGetValue(id, out result);
            return result;
        }

        public ShopGoodsConfigItem GetShopClothesDataByItemId(int id)
        {
            ShopGoodsConfigItem result;
            _shopClothesDictionary.TryGetValue(id,out result);
            return result;
        }

        /// <summary>
        /// Uses the indexer, so an unknown id throws KeyNotFoundException rather than returning
        /// null.
        /// </summary>
        public ShopGoodsConfigItem GetShopCoinDataByItemId(int id)
        {
            return _shopCoinDictionary[id];
        }
        
        /// <summary>
        /// Same as the coin lookup: a missing id throws.
        /// </summary>
        public ShopGoodsConfigItem GetShopDiamondDataByItemId(int id)
        {
            return _shopDiamondDictionary[id];
        }

        /// <summary>
        /// The four dictionary getters return the live dictionaries, so a caller that edits one
        /// changes what later lookups see until the next rebuild.
        /// </summary>
        public Dictionary<int, ShopGoodsConfigItem> GetShopRoleDictionary()
        {
            return _shopRoleDictionary;
        }

        public Dictionary<int, ShopGoodsConfigItem> GetShopClothesDictionary()
        {
            return _shopClothesDictionary;
        }

        public Dictionary<int, ShopGoodsConfigItem> GetShopCoinDictionary()
        {
            return _shopCoinDictionary;
        }

        public Dictionary<int, ShopGoodsConfigItem> GetShopDiamondDictionary()
        {
            return _shopDiamondDictionary;
        }
    }

    /// <summary>
    /// Serializable goods entry used by all four lists; ShopTypes decides which list AddItem puts
    /// it in, and ItemId is its dictionary key.
    /// </summary>
    [System.Serializable]
    public class ShopGoodsConfigItem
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
        public int DisNum;
        public string Des;
        public int IsCanFit;
        public bool NeedSlot;
        public string SlotName;
        public ShopType ShopTypes;
        public string Pose;
    }

    /// <summary>
    /// Serializable entry laid out like ShopGoodsConfigItem but with Id and GoldPrice in place of
    /// GoodsId and CoinPrice, and with no ShopTypes or Pose.
    /// </summary>
    [System.Serializable]
    public class ShopPartsConfigItem
    {
        public int Id;
        public int ItemId;
        public string ImgPath;
        public string ModelPath;
        public int ItemType;
        public string ItemName;
        public int GoldPrice;
        public int DiamondPrice;
        public int RMBRPrice;
        public int Num;
        public int LimitNum;
        public int DisNum;
        public string Des;
        public int IsCanFit;
        public bool NeedSlot;
        public string SlotName;
    }
}
