/*
 * Stores producer level rows in a list and in a dictionary keyed by Level, and looks rows up by
 * level.
 */
using System.Collections.Generic;
using UgcCore.ResourcesCore;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class ProducerLevelConfigData : ConfigObject
    {
        /// <summary>
        /// Both collections are public; the dictionary mirrors the list only as of the last
        /// OnAfterDeserialize.
        /// </summary>
        public Dictionary<int, ProducerLevelConfigItem> _producerLevelDictionary = new Dictionary<int, ProducerLevelConfigItem>();
        public List<ProducerLevelConfigItem> _producerLevelItemList = new List<ProducerLevelConfigItem>();
        
        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            // Rebuilt on every deserialization; duplicate levels throw on Add.
            _producerLevelDictionary.Clear();
            foreach (var plConfigItem in _producerLevelItemList)
            {
                _producerLevelDictionary.Add(plConfigItem.Level, plConfigItem);
            }
        }

        /// <summary>
        /// Appends to the list only, so GetItemDataByLevel cannot find the row until the dictionary
        /// is rebuilt.
        /// </summary>
        public void AddItem(ProducerLevelConfigItem plConfigItem)
        {
            _producerLevelItemList.Add(plConfigItem);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a level that has no row.
        /// </summary>
        public ProducerLevelConfigItem GetItemDataByLevel(int level)
        {
            return _producerLevelDictionary[level];
        }

        public Dictionary<int, ProducerLevelConfigItem> GetAllProducerLevelData()
        {
            return _producerLevelDictionary;
        }
    }
    
    /// <summary>
    /// Serializable row of per-level values: experience for the next level, upload allowances, sell
    /// and conversion rates, builder rank, verify priority and daily cash-out cap.
    /// </summary>
    [System.Serializable]
    public class ProducerLevelConfigItem
    {
        public int Level;
        public int NextLevelExp;
        public int UploadLevelAllow;
        public float SellResObtainDiamondRate;
        public float SellResObtainGoldRate;
        public int BuilderRank;
        public float ADSeparateRate;
        public int VerifyPriority;
        public float DiamondObtainRMBRate;
        public int ResUploadAllow;
        public int DailyCashOutMax;
    }
    
}
