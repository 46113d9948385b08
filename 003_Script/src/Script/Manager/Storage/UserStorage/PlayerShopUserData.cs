/*
 * Keeps player shop items keyed by a long Id, each holding block groups with thumbnails; AddItem
 * ignores an Id already present, and Delete removes a single group addressed by a combined shop
 * id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UgcCore.DataCore;
using UnityEngine;

namespace Script.Manager.Storage.UserStorage
{
    public class PlayerShopUserData : UserStorageData
    {
        [JsonProperty] private Dictionary<long, PlayerShopUserDataItem> _dataItems = new Dictionary<long, PlayerShopUserDataItem>();


        public bool HasItem(long id)
        {
            return _dataItems.ContainsKey(id);
        }

        public void AddItem(PlayerShopUserDataItem newItem)
        {
            if (HasItem(newItem.Id))
            {
                return;
            }

            _dataItems.Add(newItem.Id, newItem);
        }

        public IEnumerable<PlayerShopUserDataItem> GetList()
        {
            return _dataItems.Values;
        }
        
        public void Delete(int shopId)
        {
            // The combined id packs item id and group index as itemId*100+index: 1203 gives item
            // 12, group 3, so one item can address groups 0 to 99 this way.
            var itemId = shopId / 100;
            var index = shopId % 100;
            Debug.Log("Delete >>> shop group: " + shopId);
            if (_dataItems.ContainsKey(itemId))
            {
                // The group is read before RemoveAt so its thumbnail can still be deleted
                // afterwards.
                var itemDataItem = _dataItems[itemId].Groups[index];
                _dataItems[itemId].Groups.RemoveAt(index);
                LocalStorageManager.GetInstance().DeleteUserImage(itemDataItem.Thumb);
                // An item whose last group was removed is dropped entirely.
                if(_dataItems[itemId].Groups == null || _dataItems[itemId].Groups.Count == 0)
                {
                    _dataItems.Remove(itemId);

                }
            }
        }
    }

    public class PlayerShopUserDataItem
    {
        public List<PlayerShopBlockGroupsData> Groups = new List<PlayerShopBlockGroupsData>();
        public long Id;
        public string Thumb;
        public bool playerShopLock;
    }
    
    public class PlayerShopBlockGroupsData
    {
        public List<UTuple<int, string>> BlockList = new List<UTuple<int, string>>();
        public string Thumb;
    }
}
