/*
 * Looks up edit source entries by SrcId, using a dictionary rebuilt from SourceList in
 * OnAfterDeserialize.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Manager.Config.ConfigData {
    public class EditSourceListData : ConfigObject {
        public List<EditSourceItemData> SourceList;
        private Dictionary<int, EditSourceItemData> _dataDictionary = new Dictionary<int, EditSourceItemData>();

        public override void OnAfterDeserialize() {
            base.OnAfterDeserialize();
            _dataDictionary.Clear();
            // SourceList must be non-null here; for duplicate SrcIds the first entry is kept.
            foreach (var itemData in SourceList) {
                if (!_dataDictionary.ContainsKey(itemData.SrcId)) {
                    _dataDictionary.Add(itemData.SrcId, itemData);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id, since TryGetValue leaves result at its default.
        /// </summary>
        public EditSourceItemData GetEditSourceItemData(int srcId) {
            EditSourceItemData result;
            _dataDictionary.TryGetValue(srcId, out result);
            return result;
        }
    }
}
