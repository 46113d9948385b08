/*
 * Holds collider size and center per source id, kept both as a serialized list and as a dictionary
 * index. AddColliderInfo lets code add or update entries at runtime while keeping the two
 * collections in step.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;
using UnityEngine;

namespace Script.Config.ConfigData
{
    /// <summary>
    /// 碰撞盒标注配置
    /// </summary>
    public class CollidableObjectConfigData : ConfigObject
    {
        public List<ColliderConfigInfo> ColliderList = new List<ColliderConfigInfo>();
        private readonly Dictionary<int, ColliderConfigInfo> ColliderDictionary = new Dictionary<int, ColliderConfigInfo>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();

            foreach(ColliderConfigInfo item in ColliderList)
            {
                if (!ColliderDictionary.ContainsKey(item.SrcId))
                {
                    ColliderDictionary.Add(item.SrcId, item);
                }
            }
        }

        /// <summary>
        /// 添加key
        /// </summary>
        public void AddColliderInfo(ColliderConfigInfo configData)
        {
            if (configData == null)
            {
                return;
            }

            // An existing entry is edited in place rather than replaced by configData. Because the
            // list holds the same object, the list sees the new center and size too.
            if (ColliderDictionary.ContainsKey(configData.SrcId))
            {
                ColliderConfigInfo info = ColliderDictionary[configData.SrcId];
                info.ColliderCenter = configData.ColliderCenter;
                info.ColliderSize = configData.ColliderSize;
            }
            else
            {
                // A new entry goes into both the list and the index so the two stay in step.
                ColliderList.Add(configData);
                ColliderDictionary.Add(configData.SrcId, configData);
            }
        }

        /// <summary>
        /// TryGetValue leaves info null when srcId is unknown, so the result is null in that case.
        /// </summary>
        public ColliderConfigInfo GetColliderData(int srcId)
        {
            ColliderConfigInfo info;
            ColliderDictionary.TryGetValue(srcId, out info);

            return info;
        }

    }

    [System.Serializable]
    public class ColliderConfigInfo
    {
        public int SrcId;
        public Vector3 ColliderSize = Vector3.one;
        public Vector3 ColliderCenter = Vector3.zero;



    }

}
