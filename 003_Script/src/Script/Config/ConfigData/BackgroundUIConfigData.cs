/*
 * Indexes background UI rows by Id and collects the ResourceIds of rows flagged isRandom, so that
 * GetRandom can pick one of them.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;
using UnityEngine;

namespace Script.Config.ConfigData
{
    public class BackgroundUIConfigData : ConfigObject
    {
        public List<BackgroundUIData> backgroundDatas;
        private Dictionary<int, BackgroundUIData> backgroundDic;
        private List<int> randomList;
        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            // Both collections are created anew here, so running this again rebuilds them rather
            // than adding to the old ones.
            backgroundDic = new Dictionary<int, BackgroundUIData>();
            randomList = new List<int>();
            foreach (BackgroundUIData data in backgroundDatas)
            {
                if (!backgroundDic.ContainsKey(data.Id))
                {
                    backgroundDic.Add(data.Id,data);

                }

                // This check sits outside the duplicate-Id test, so a row with a repeated Id still
                // adds its ResourceId to the random pool.
                if (data.isRandom)
                {
                    randomList.Add(data.ResourceId);
                }
            }
        }

        public BackgroundUIData GetData(int id)
        {
            if (backgroundDic.ContainsKey(id))
            {
                return backgroundDic[id];
            }
            return null;
        }

        /// <summary>
        /// Range with int arguments excludes the upper bound, so with 3 entries the index is 0, 1
        /// or 2. At least one isRandom row is needed, or index 0 is out of range.
        /// </summary>
        public int GetRandom()
        {
            return randomList[UnityEngine.Random.Range(0,randomList.Count)];
        }
    }
    
    [Serializable]
    public class BackgroundUIData
    {
        public int Id;
        public string Path;
        public int ResourceId;
        public string Info;
        public bool isRandom;
    }
    
}
