/*
 * Keeps the edit source rows from a Unity asset and indexes them by SrcId after deserialization
 * for direct lookup. It also offers a filter by source type that scans the whole list. The type
 * filter returns a new list on each call, which is empty when nothing matches. The id lookup
 * returns null for an unknown id.
 */
using System.Collections.Generic;

namespace Script.Manager.Config.ConfigData
{
    public class CustomEditSourceListData : ConfigObject
    {
        public List<CustomEditSourceItemData> SourceList;

        private Dictionary<int, CustomEditSourceItemData> _sourceDictionary = new Dictionary<int, CustomEditSourceItemData>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            // The dictionary is rebuilt on every deserialization; a duplicate SrcId makes Add throw.
            _sourceDictionary.Clear();
            foreach (var customEditSource in SourceList)
            {
                _sourceDictionary.Add(customEditSource.SrcId, customEditSource);
            }
        }

        /// <summary>
        /// Linear scan that does not use the dictionary, so results keep the asset's row order.
        /// </summary>
        public List<CustomEditSourceItemData> GetEditSourceItemDatasByType(CustomEditSourceType sourceType)
        {
            List<CustomEditSourceItemData> list = new List<CustomEditSourceItemData>();
            foreach (var customEditSourceItemData in SourceList)
            {
                if (customEditSourceItemData.SourceType == sourceType)
                {
                    list.Add(customEditSourceItemData);
                }
            }

            return list;
        }

        public CustomEditSourceItemData GetCustomDataBySrcId(int srcId)
        {
            CustomEditSourceItemData customEditSourceItemData = null;
            _sourceDictionary.TryGetValue(srcId, out customEditSourceItemData);
            return customEditSourceItemData;
        }
    }
}
