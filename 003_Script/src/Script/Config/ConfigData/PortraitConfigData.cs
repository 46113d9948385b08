/*
 * Indexes portrait rows by Id once deserialization finishes and serves both lookups from that
 * index. Any later row that repeats an Id is ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Config.ConfigData
{
    public class PortraitConfigData : Manager.Config.ConfigData.ConfigObject
    {
        public List<PortraitData> datas = new List<PortraitData>();

        private Dictionary<int, PortraitData> dictionary = new Dictionary<int, PortraitData>();
        
        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();

            foreach (var data in datas)
            {
                if (!dictionary.ContainsKey(data.Id))
                {
                    dictionary.Add(data.Id, data);
                }
            }
        }

        /// <summary>
        /// Returns the indexed row for the id, or null when no row was loaded for it.
        /// </summary>
        public PortraitData GetPortrait(int id)
        {
            if (dictionary.ContainsKey(id))
            {
                return dictionary[id];
            }

            return null;
        }

        /// <summary>
        /// Same lookup for a text id. A failed int.TryParse, for example on "abc", returns null.
        /// </summary>
        public PortraitData GetPortrait(string id)
        {
            if (int.TryParse(id, out int idInt) && dictionary.ContainsKey(idInt))
            {
                return dictionary[idInt];
            }

            return null;
        }
    }
}
