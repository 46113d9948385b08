/*
 * Holds favorite source items as a list and, after deserialization, indexes them by SrcId so
 * GetData can look them up; unknown ids give null.
 */
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;

namespace Script.Manager.Storage.UserStorage
{
    public class FavoritesUserData : UserStorageData
    {
        public List<EditSourcePageItemData> datas = new List<EditSourcePageItemData>();
        private Dictionary<int, EditSourcePageItemData> Dics = new Dictionary<int, EditSourcePageItemData>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();

            foreach (var data in datas)
            {
                // For a duplicated SrcId the first item in the list wins.
                if (!Dics.ContainsKey(data.SrcId))
                {
                    Dics.Add(data.SrcId, data);
                }
            }
        }

        public EditSourcePageItemData GetData(int id)
        {
            if (Dics.ContainsKey(id))
            {
                return Dics[id];
            }

            return null;
        }
    }
}
