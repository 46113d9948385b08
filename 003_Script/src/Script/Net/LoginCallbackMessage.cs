/*
 * Describes the login reply and the player's role record. RoleData adds helpers that read and
 * write its packed fields: shared counts as [id, count] pairs, equipment as a comma-separated id
 * string, and the role image as a numeric string.
 */
using System;
using System.Collections.Generic;

namespace Script.Net
{
    public class LoginCallbackMessage
    {
        public string accName;
        public string openid;
        public long accId;
        public int cash;
        public int money;
        public string token;
        public string upURL;
        public string downURL;
        public string jsessionid;
        public string aSkin;
        public string bSkin;
        public string phone;
        public string email;
        public int cert;
        public int activity;
        public RoleData roles;
        public string refresh_token;
        public int expires_in;
    }     

    public class RoleData
    {
        public string icon;
        public string roleImg;
        public string roleEquip;
        public string nickName;
        public string desc;
        public int level;
        public int exp;
        public int board;
        public int relivePoint;
        public int isContractor;
        public long conDttm;
        public int devLevel;
        public int[][] shareds;
        public int[] redpoint;

        /// <summary>
        /// Copies redpoint into a new list, so a null array yields an empty list and changing the
        /// list leaves the array alone.
        /// </summary>
        public List<int> GetActivityRedPoints()
        {
            List<int> ids = new List<int>();
            if (redpoint != null)
            {
                for (int i = 0; i < redpoint.Length; i++)
                {
                    ids.Add(redpoint[i]);
                }
            }
            return ids;
        }

        /// <summary>
        /// Each row of shareds is read as [key, value] and needs at least two entries. Example:
        /// rows [3,5] and [7,2] with id 7 give 2, while an unknown id or a null shareds gives 0.
        /// </summary>
        public int GetSharedNum(int id)
        {
            int num = 0;
            if (shareds != null)
            {
                for (int i = 0; i < shareds.Length; i++)
                {
                    int key = shareds[i][0];
                    int value = shareds[i][1];
                    if (key == id)
                    {
                        num = value;
                        break;
                    }
                }
            }
            return num;
        }

        /// <summary>
        /// Only updates a pair that already exists; an id with no row is not added.
        /// </summary>
        public void SetSharedNum(int id, int num)
        {
            if (shareds != null)
            {
                for (int i = 0; i < shareds.Length; i++)
                {
                    if (shareds[i][0] == id)
                    {
                        shareds[i][1] = num;
                        return;
                    }
                }
            }
        }
        
        private static int[] nudeModeClothes = new [] { 520003, 520006, 520001, 520004, 520002 };

        /// <summary>
        /// int.Parse throws if roleImg is null or not a number. The value 1 is mapped to 510000.
        /// </summary>
        public int GetRoleImg()
        {
            int roleId = int.Parse(roleImg);
            if (roleId == 1)
            {
                roleId = 510000;
            }
            return roleId;
        }

        public void SetRoleImg(string roleStr)
        {
            roleImg = roleStr;
        }

        /// <summary>
        /// With no equipment string, roles "1" and "510000" get the fixed nudeModeClothes array
        /// itself, so changing the result changes it for later calls. Otherwise, pieces that fail
        /// to parse are dropped, so "520001,x,520002" gives [520001, 520002].
        /// </summary>
        public int[] GetRoleEquip()
        {
            if (string.IsNullOrEmpty(roleEquip))
            {
                if (roleImg == "1" || roleImg == "510000")
                {
                    return nudeModeClothes;
                }
                return new int[0];
            }
            string[] strings = roleEquip.Split(',');
            List<int> result = new List<int>();
            for (int i = 0; i < strings.Length; i++)
            {
                int temp;
                if (int.TryParse(strings[i], out temp))
                {
                    result.Add(temp);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Joins the ids with commas, the inverse of GetRoleEquip. [1, 2, 3] becomes "1,2,3", and
        /// an empty array gives an empty string.
        /// </summary>
        public void SetRoleEquip(int[] eqArray)
        {
            roleEquip = "";
            foreach (int e in eqArray)
            {
                if(roleEquip == "")
                {
                    roleEquip = e.ToString();
                }
                else
                {
                    roleEquip = roleEquip + "," + e;
                }
            }
        }
    }
    public class OtherRoleData : RoleData
    {
    }
}
