/*
 * Builds an Id-keyed index of page rows after deserialization. GetPageData returns the first row
 * registered for an Id, or null if there is none.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Config.ConfigData
{
    public class PageConfigData : Manager.Config.ConfigData.ConfigObject
    {
        public List<PageData> datas = new List<PageData>();

        private Dictionary<int, PageData> dictionary = new Dictionary<int, PageData>();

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
        /// Only an int overload exists here, so callers holding a text id must parse it first.
        /// </summary>
        public PageData GetPageData(int id)
        {
            if (dictionary.ContainsKey(id))
            {
                return dictionary[id];
            }

            return null;
        }
    }
}
