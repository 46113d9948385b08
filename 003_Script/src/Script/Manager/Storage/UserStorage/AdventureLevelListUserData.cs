/*
 * Saved adventure level list with an id lookup that is rebuilt after each deserialization.
 */
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;

namespace Script.Manager.Storage.UserStorage
{
    public class AdventureLevelListUserData : UserStorageData
    {
        public List<AdventureLevelData> Datas;
        private Dictionary<int, AdventureLevelData> datasDictionary = new  Dictionary<int, AdventureLevelData>();

        /// <summary>
        /// GetData and IsExist only see entries added here. For duplicate ids the first entry wins,
        /// and a null Datas makes the loop throw.
        /// </summary>
        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            datasDictionary.Clear();
            foreach (var item in Datas)
            {
                if (datasDictionary.ContainsKey(item.Id))
                {
                    continue;
                }
                datasDictionary.Add(item.Id,item);
            }
        }

        public AdventureLevelData GetData(int id)
        {
            if (!datasDictionary.ContainsKey(id))
            {
                return null;
            }
            return datasDictionary[id];
        }

        public bool IsExist(int id)
        {
            return datasDictionary.ContainsKey(id);
        }
    }
}
