/*
 * Keeps an in-memory count for each PlayerItemType. Any read or add on a type not yet seen first
 * creates a zeroed PlayerItemData, so the accessors never return null and always hand back the
 * same shared record.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Module.Item
{
    public class PlayerItem:GameModuleBase
    {
        private Dictionary<PlayerItemType, PlayerItemData> _playerItemDatas = new Dictionary<PlayerItemType, PlayerItemData>();

        public void AddCount(PlayerItemType type, int count)
        {
            var item = GetItemData(type);
            item.Count += count;
        }

        public int GetCount(PlayerItemType type)
        {
            return GetItemData(type).Count;
        }

        /// <summary>
        /// Lazily inserts the record. For example, AddCount(t, 3) on an unseen type creates Count 0
        /// and then raises it to 3.
        /// </summary>
        public PlayerItemData GetItemData(PlayerItemType type)
        {
            if (!_playerItemDatas.TryGetValue(type, out var data))
            {
                data = new PlayerItemData();
                _playerItemDatas[type] = data;
            }
            return data;
        }
    }

    public class PlayerItemData
    {
        public int Count;
    }
}
