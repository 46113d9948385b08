/*
 * Groups serialized shop items into pages keyed by PageId, rebuilding the grouping in each
 * OnAfterDeserialize.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class ShopConfigData : ConfigObject
    {
        private Dictionary<int,ShopConfigPageItem> _shopPageDictionary=new Dictionary<int,ShopConfigPageItem>();
        [SerializeField]
        private List<ShopConfigItem> _shopItemList=new List<ShopConfigItem>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            _shopPageDictionary.Clear();
            foreach (var itemData in _shopItemList)
            {
                int pageId = itemData.PageId;
                ShopConfigPageItem pageItem;
                if (!_shopPageDictionary.TryGetValue(pageId, out pageItem))
                {
                    pageItem = new ShopConfigPageItem();
                    _shopPageDictionary.Add(pageId, pageItem);
                }
                // PageId and PageName are rewritten for every item, so a page ends up with the
                // name from its last item in list order.
                pageItem.PageId = itemData.PageId;
                pageItem.PageName = itemData.PageName;
                pageItem.ItemList.Add(itemData);
            }
        }

        /// <summary>
        /// Only appends to the serialized list; GetAllPageData shows the item after the next
        /// OnAfterDeserialize.
        /// </summary>
        public void AddPageItem(ShopConfigItem pageItem)
        {
            _shopItemList.Add(pageItem);
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by a caller affect this object.
        /// </summary>
        public Dictionary<int,ShopConfigPageItem> GetAllPageData()
        {
            return _shopPageDictionary;
        }
    }

    /// <summary>
    /// Serializable page holding its id, its name and the items grouped under it.
    /// </summary>
    [System.Serializable]
    public class ShopConfigPageItem
    {
        public int PageId;
        public string PageName;
        public List<ShopConfigItem> ItemList=new List<ShopConfigItem>();

    }

    [System.Serializable]
    public class ShopConfigItem
    {
        public int PageId;
        public string PageName;
        public int ShopGoodsId;
        public string Thumb;
    }
}
