/*
 * Stores saved block groups, each a list of int/string pairs with a thumbnail image; deleting a
 * group also deletes its thumbnail and saves the list under "group_block_data".
 */
using System.Collections.Generic;
using UgcCore.DataCore;
using UnityEngine.Serialization;

namespace Script.Manager.Storage.UserStorage
{
    public class GroupBlockUserData : UserStorageData
    {
        public List<GroupBlockUserDataItem> GroupItemList = new List<GroupBlockUserDataItem>();

        public void Delete(GroupBlockUserDataItem data)
        {
            foreach (var item in GroupItemList)
            {
                // Matches by reference, not content; the loop breaks right after Remove so
                // enumeration does not continue over the changed list.
                if (item == data)
                {
                    GroupItemList.Remove(item);
                    item.Delete();
                    LocalStorageManager.GetInstance().SaveUserData("group_block_data", this);
                    break;
                }
            }
        }
    }

    public class GroupBlockUserDataItem
    {
        public List<UTuple<int, string>> BlockList = new List<UTuple<int, string>>();
        public string Thumb;

        public void Delete()
        {
            LocalStorageManager.GetInstance().DeleteUserImage(Thumb);
        }
    }
}
