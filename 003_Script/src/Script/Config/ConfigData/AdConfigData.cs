/*
 * Indexes the ad config rows twice once deserialization finishes, by integer id and by type
 * string, so callers can look an entry up either way. Both GetData overloads return null when the
 * key is absent.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;

namespace Script.Config.ConfigData
{
    public class AdConfigData : ConfigObject
    {
        public List<AdCofigItem> datas = new List<AdCofigItem>();
        private Dictionary<int,AdCofigItem> dics = new Dictionary<int, AdCofigItem>();
        private Dictionary<string,AdCofigItem> typeDics = new Dictionary<string, AdCofigItem>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            foreach(AdCofigItem item in datas)
            {
                // The first row with a given id wins, and a later row with the same id is skipped
                // in both maps. Rows with different ids must have different types, since Add
                // throws on a repeated type.
                if(!dics.ContainsKey(item.id))
                {
                    dics.Add(item.id,item);
                    typeDics.Add(item.type,item);
                }
            }
        }

        public AdCofigItem GetData(int id)
        {
            if(dics.ContainsKey(id))
            {
                return dics[id];
            }
            return null;
        }

        public AdCofigItem GetData(string type)
        {
            if(typeDics.ContainsKey(type))
            {
                return typeDics[type];
            }
            return null;
        }
    }

    [Serializable]
    public class AdCofigItem
    {
        public int id;
        public string type;
        public int count;
        public string adUnitID;
    }
}
