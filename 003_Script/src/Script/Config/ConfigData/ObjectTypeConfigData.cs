/*
 * Maps source ids to ObjectType values through a dictionary rebuilt from ListItems after each
 * deserialization. Ids it does not know fall back to ObjectType.Other.
 */
using System.Collections.Generic;
using Script.Manager.Object;
using UnityEngine;

namespace Script.Config.ConfigData
{
    public class ObjectTypeConfigData : Manager.Config.ConfigData.ConfigObject
    {
        public List<ObjectTypeConfigDataItem> ListItems = new List<ObjectTypeConfigDataItem>();

        private Dictionary<int, ObjectTypeConfigDataItem> _itemDictionary = new Dictionary<int, ObjectTypeConfigDataItem>();

        public override void OnAfterDeserialize()
        {
            // Clearing first means a repeated deserialization rebuilds the map instead of keeping
            // entries from the previous list. Within one list, the first item per SrcId wins.
            _itemDictionary.Clear();

            foreach (var item in ListItems)
            {
                if (!_itemDictionary.ContainsKey(item.SrcId))
                {
                    _itemDictionary.Add(item.SrcId, item);
                }
            }
        }

        public ObjectType GeObjectType(int srcId)
        {
            if (_itemDictionary.TryGetValue(srcId, out var item))
            {
                return item.Type;
            }

            return ObjectType.Other;
        }
    }

    [System.Serializable]
    public class ObjectTypeConfigDataItem
    {
        public int SrcId;
        public ObjectType Type;
    }
}
