/*
 * Indexes effect entries by Id, rebuilding the dictionary from EffectDataList in
 * OnAfterDeserialize.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class EffectConfigData : ConfigObject
    {
        /// <summary>
        /// Must be non-null when OnAfterDeserialize runs, since it is iterated there.
        /// </summary>
        public List<EffectData> EffectDataList;
        
        private Dictionary<int, EffectData> _effectDictionary = new Dictionary<int, EffectData>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            _effectDictionary.Clear();
            foreach (var effectData in EffectDataList)
            {
                // Duplicate Ids keep the first entry rather than throwing.
                if (!_effectDictionary.ContainsKey(effectData.Id))
                {
                    _effectDictionary.Add(effectData.Id, effectData);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public EffectData GetEffectData(int id)
        {
            EffectData result;
            _effectDictionary.TryGetValue(id, out result);
            return result;
        }

    }
}
