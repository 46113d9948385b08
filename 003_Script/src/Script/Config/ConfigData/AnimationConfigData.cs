/*
 * Turns the deserialized list of per-role animation lists into a two-level lookup: role id first,
 * then animation state, giving that state's info. OnAfterDeserialize fills the map once.
 * GetAnmaitonDictionary then hands out the inner map for a role, falling back to role 0 when the
 * role has no entry.
 */
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;
using Script.Module.Object;
using UnityEngine;

namespace Script.Config.ConfigData
{
     /// <summary>
     /// 动画数据
     /// @noticeGroup = NoticeGroupEnmu.GATTA
     /// @dataSource = tb_animation_table
     /// </summary>
     public class AnimationConfigData : ConfigObject
     {
        /// <summary>
        /// Animations 四个颜色影子的动画
        /// </summary>
        public List<RoleAnimations> datas = new List<RoleAnimations>();

        private Dictionary<int, Dictionary<AnimationStateDefine, AnimationInformation>> supperDic = 
            new Dictionary<int, Dictionary<AnimationStateDefine, AnimationInformation>>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            foreach(RoleAnimations role in datas)
            {
                for(int i = 0;i< role.animations.Count;i++)
                {
                    AnimationInformation info = role.animations[i];
                    // Rows that share a role id are merged into one inner map, and within that map
                    // the first info for an action wins. A role with an empty animation list gets
                    // no entry at all.
                    if (supperDic.ContainsKey(role.Id))
                    {
                        if (!supperDic[role.Id].ContainsKey(info.Action))
                        {
                            supperDic[role.Id].Add(info.Action, info);
                        }
                    }
                    else
                    {
                        Dictionary<AnimationStateDefine, AnimationInformation> roleAnimationDic =
                            new Dictionary<AnimationStateDefine, AnimationInformation>();
                        supperDic.Add(role.Id,roleAnimationDic);
                        supperDic[role.Id].Add(info.Action,info);
                    }
                   
                }
            }
        }

        /// <summary>
        /// Returns the cached inner dictionary itself, not a copy, so a change made by one caller
        /// shows up for every later caller. Example: id 7 with no entry returns role 0's map, so
        /// role 0 must exist or the indexer throws KeyNotFoundException.
        /// </summary>
        public Dictionary<AnimationStateDefine, AnimationInformation> GetAnmaitonDictionary(int id)
        {
            if (supperDic.ContainsKey(id))
            {
                return supperDic[id];
            }

            return supperDic[0];
        }
    }
     
     [System.Serializable]
     public class RoleAnimations
     {
         public int Id;
         public List<AnimationInformation> animations =  new List<AnimationInformation>();
     }

     [System.Serializable]
     public class AnimationInformation
     {
         public int Id;
         public AnimationStateDefine Action;
         public float Length;
         public ushort Priority;
     }
}
