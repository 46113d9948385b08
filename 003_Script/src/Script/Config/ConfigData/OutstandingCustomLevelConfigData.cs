/*
 * Stores outstanding custom level rows from the serialized list and, after deserialization, builds
 * an Id-to-row dictionary so rows can be found by a numeric or a text id without scanning. Rows
 * whose Id already appeared are ignored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Config.ConfigData
{
    public class OutstandingCustomLevelConfigData : Manager.Config.ConfigData.ConfigObject
    {
        public List<OutstandingCustomLevelData> datas = new List<OutstandingCustomLevelData>();

        private Dictionary<int, OutstandingCustomLevelData> dictionary = new Dictionary<int, OutstandingCustomLevelData>();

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
        /// Returns null rather than throwing when the id is absent.
        /// </summary>
        public OutstandingCustomLevelData GetOutstandingCustomLevelData(int id)
        {
            if (dictionary.ContainsKey(id))
            {
                return dictionary[id];
            }

            return null;
        }

        /// <summary>
        /// Text that int.TryParse rejects, including null, returns null without touching the
        /// dictionary.
        /// </summary>
        public OutstandingCustomLevelData GetOutstandingCustomLevelData(string id)
        {
            if (int.TryParse(id, out int idInt) && dictionary.ContainsKey(idInt))
            {
                return dictionary[idInt];
            }

            return null;
        }
    }
}
