/*
 * Keeps load prompt entries in a list filled by deserialization and, once deserialization
 * completes, indexes them by Id in a dictionary that both lookups read. The first entry with a
 * given Id wins; later duplicates are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Config.ConfigData
{
    public class LoadPromptConfigData: Manager.Config.ConfigData.ConfigObject
    {
        public List<LoadPromptData> datas = new List<LoadPromptData>();

        private Dictionary<int, LoadPromptData> dictionary = new Dictionary<int, LoadPromptData>();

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

        public LoadPromptData GetLoadPrompt(int id)
        {
            if (dictionary.ContainsKey(id))
            {
                return dictionary[id];
            }

            return null;
        }

        /// <summary>
        /// Parses the id with int.TryParse, so null, empty or non-numeric text such as "12a"
        /// returns null, as does a number with no entry.
        /// </summary>
        public LoadPromptData GetLoadPrompt(string id)
        {
            if (int.TryParse(id, out int idInt) && dictionary.ContainsKey(idInt))
            {
                return dictionary[idInt];
            }

            return null;
        }
    }
}
