/*
 * Maps boss config rows to their SrcId after Unity deserializes the asset, so GetBossConfigItem is
 * a single dictionary lookup that yields null for an unknown id.
 */
using System;
using System.Collections.Generic;

namespace Script.Manager.Config.ConfigData
{
    public class BossConfigData : ConfigObject
    {
        public List<BossConfigItem> BossList = new List<BossConfigItem>();

        private Dictionary<int, BossConfigItem> _listDictionary = new Dictionary<int, BossConfigItem>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            // Rebuilt from scratch on each deserialization; a repeated SrcId makes Add throw.
            _listDictionary = new Dictionary<int, BossConfigItem>();
            foreach (BossConfigItem bossConfigItem in BossList)
            {
                _listDictionary.Add(bossConfigItem.SrcId, bossConfigItem);
            }
        }

        public BossConfigItem GetBossConfigItem(int srcId)
        {
            BossConfigItem bossConfigItem;
            _listDictionary.TryGetValue(srcId, out bossConfigItem);
            return bossConfigItem;
        }
    }

    [Serializable]
    public class BossConfigItem
    {
        public int SrcId;
        public string Name;
    }
}
