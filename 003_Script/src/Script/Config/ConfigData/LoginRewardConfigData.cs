/*
 * Turns the deserialized list of login reward rows into an Id-keyed dictionary that both getters
 * use. Duplicate Ids keep the first row seen, and lookups return null when nothing matches.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Config.ConfigData
{
    public class LoginRewardConfigData : Manager.Config.ConfigData.ConfigObject
    {
        public List<LoginRewardData> datas = new List<LoginRewardData>();

        private Dictionary<int, LoginRewardData> dictionary = new Dictionary<int, LoginRewardData>();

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

        public LoginRewardData GetLoginRewardData(int id)
        {
            if (dictionary.ContainsKey(id))
            {
                return dictionary[id];
            }

            return null;
        }

        /// <summary>
        /// Text ids go through int.TryParse first; "7" finds Id 7, while "7.0" or null fails the
        /// parse and yields null.
        /// </summary>
        public LoginRewardData GetLoginRewardData(string id)
        {
            if (int.TryParse(id, out int idInt) && dictionary.ContainsKey(idInt))
            {
                return dictionary[idInt];
            }

            return null;
        }
    }
}
