/*
 * Indexes global variable rows by Id after deserialization, keeping the first row for each Id.
 * Lookup works by int or by numeric string.
 */
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;
using Newtonsoft.Json;

namespace Script.Config.ConfigData
{
    public class GlobalVarConfigData : ConfigObject
    {
        public List<GlobalVarData> datas = new List<GlobalVarData>();

        private Dictionary<int, GlobalVarData> dictionary = new Dictionary<int, GlobalVarData>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            foreach(GlobalVarData item in datas)
            {
                if(!dictionary.ContainsKey(item.Id))
                {
                    dictionary.Add(item.Id, item);
                }
            }
        }

        /// <summary>
        /// 返回对应Id的数据
        /// </summary>
        public GlobalVarData GetGlobalVarData(int id)
        {
            if (dictionary.ContainsKey(id))
            {
                return dictionary[id];
            }
            return null;
        }

        /// <summary>
        /// The string is parsed with int.TryParse first. "12" looks up 12, while "abc", null or a
        /// value beyond int range all return null without throwing.
        /// </summary>
        public GlobalVarData GetGlobalVarData(string id)
        {
            int Id;
            if (int.TryParse(id, out Id))
            {
                if (dictionary.ContainsKey(Id))
                {
                    return dictionary[Id];
                }
            }
            return null;
        }
    }
}
