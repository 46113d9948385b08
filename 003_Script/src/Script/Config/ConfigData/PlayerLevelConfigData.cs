/*
 * After deserialization, copies each player level row into a dictionary keyed by Id, so the two
 * getters avoid scanning the list. A repeated Id keeps its first row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Config.ConfigData
{
    public class PlayerLevelConfigData : Manager.Config.ConfigData.ConfigObject
    {
        public List<PlayerLevelData> datas = new List<PlayerLevelData>();

        private Dictionary<int, PlayerLevelData> dictionary = new Dictionary<int, PlayerLevelData>();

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
        /// Missing ids return null, so callers must null-check the result.
        /// </summary>
        public PlayerLevelData GetPlayerLevel(int id)
        {
            if (dictionary.ContainsKey(id))
            {
                return dictionary[id];
            }

            return null;
        }

        /// <summary>
        /// Text input is parsed with int.TryParse before the lookup; text that does not parse
        /// returns null.
        /// </summary>
        public PlayerLevelData GetPlayerLevel(string id)
        {
            if (int.TryParse(id, out int idInt) && dictionary.ContainsKey(idInt))
            {
                return dictionary[idInt];
            }

            return null;
        }
    }
}
