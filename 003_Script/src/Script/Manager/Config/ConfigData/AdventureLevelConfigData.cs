/*
 * Holds the adventure level rows loaded from a Unity asset and, once Unity finishes deserializing
 * it, indexes them by numeric Id and by LevelId string. Both lookups go through those dictionaries
 * and return null for an unknown key. When two rows share a key, the first row in list order wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class AdventureLevelConfigData : ConfigObject
    {
        public List<AdventureLevelData> Datas;

        public Dictionary<int, AdventureLevelData> Dics = new Dictionary<int, AdventureLevelData>();
        private Dictionary<string, AdventureLevelData> LevelIdDics = new Dictionary<string, AdventureLevelData>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            foreach (AdventureLevelData data in Datas)
            {
                // ContainsKey guards Add, so a repeated key is skipped instead of throwing: with
                // two rows of Id 3, only the earlier one is kept.
                if (!Dics.ContainsKey(data.Id))
                {
                    Dics.Add(data.Id, data);
                }
            }

            foreach (AdventureLevelData data in Datas)
            {
                if (!LevelIdDics.ContainsKey(data.LevelId))
                {
                    LevelIdDics.Add(data.LevelId, data);
                }
            }
        }

        public AdventureLevelData GetData(int id)
        {
            if (Dics.ContainsKey(id))
            {
                return Dics[id];
            }

            return null;
        }

        public AdventureLevelData GetDataByLevelId(string levelId)
        {
            if (LevelIdDics.ContainsKey(levelId))
            {
                return LevelIdDics[levelId];
            }

            return null;
        }
    }

    [Serializable]
    public class AdventureLevelData
    {
        public int Id;
        public string LevelId;
        public string LevelName;
        public string ThumbnailPath;
        public float Process;
        public int Difficulty;
        public int CurrentRareItemNum;
        public int TotalRareItemNum;
        public int CurrentCommonItemNum;
        public int TotalCommonItemNum;
        public bool IsOpen;
        public int NeedRareItemNum;
        public int Coin;
        public int Exp;
        public int Power;
    }
}
