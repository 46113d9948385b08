/*
 * Holds share rows and indexes them by Id after deserialization for single lookups. On request, it
 * also groups the rows of one share type by channel.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Config.ConfigData
{
    public class ShareConfigData : Manager.Config.ConfigData.ConfigObject
    {
        public List<ShareData> datas = new List<ShareData>();

        private Dictionary<int, ShareData> dictionary = new Dictionary<int, ShareData>();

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
        /// Scans the list rather than the Id index and builds a new dictionary keyed by
        /// ShareChannelType for rows of the given type; the first row per channel wins. Rows (type
        /// 1, channel 2), (type 1, channel 2) and (type 1, channel 3) give keys 2 and 3, with key 2
        /// holding the first row. No matches give an empty dictionary.
        /// </summary>
        public Dictionary<int, ShareData> GetShareDatas(int shareType)
        {
          var  shareDatas = new Dictionary<int, ShareData>();

            for (int i = 0; i < datas.Count; i++)
            {
                  if (datas[i].ShareType == shareType&&!shareDatas.ContainsKey(datas[i].ShareChannelType)) {
                    shareDatas.Add(datas[i].ShareChannelType, datas[i]);
                }
            }
            return shareDatas;
        }
        public ShareData GetShareData(int id)
        {
            if (dictionary.ContainsKey(id))
            {
                return dictionary[id];
            }

            return null;
        }

        public ShareData GetShareData(string id)
        {
            if (int.TryParse(id, out int idInt) && dictionary.ContainsKey(idInt))
            {
                return dictionary[idInt];
            }

            return null;
        }
    }
}
