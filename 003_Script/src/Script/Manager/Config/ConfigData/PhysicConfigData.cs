/*
 * Maps each physics source id to a list of config assets indexed by level mode, and returns the
 * one for a given mode or for the current mode.
 */
using System.Collections.Generic;
using Script.Manager.Level;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class PhysicConfigData : ConfigObject
    {
        public List<PhysicConfigItem> ConfigItems;
        
        private Dictionary<int, List<ScriptableObject>> _physicDictionary = new Dictionary<int, List<ScriptableObject>>();

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            // The dictionary is rebuilt from scratch on every deserialization.
            _physicDictionary.Clear();
            foreach (PhysicConfigItem item in ConfigItems)
            {
                // A repeated SrcId throws on Add.
                _physicDictionary.Add(item.SrcId,item.ModeConfigList);
            }
        }        
        
        /// <summary>
        /// Uses the mode reported by the LevelManager instance at call time.
        /// </summary>
        public ScriptableObject GetConfigData(int srcId)
        {
            return GetConfigData(srcId, LevelManager.GetInstance().GetLevelMode());
        }
        
        public ScriptableObject GetConfigData(int srcId, LevelMode mode)
        {
            List<ScriptableObject> resultList;
            if (!_physicDictionary.TryGetValue(srcId, out resultList))
            {
                return null;
            }

            // The enum's integer value is the list index: with two configs, mode value 1 returns
            // the second one and mode value 2 returns null.
            int modeValue = (int) mode;
            if (resultList.Count <= modeValue)
            {
                return null;
            }

            return resultList[modeValue];
        }
    }
}
