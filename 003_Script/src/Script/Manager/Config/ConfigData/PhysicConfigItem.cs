/*
 * Serializable pairing of a source id with its per-mode list of config assets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    [System.Serializable]
    public class PhysicConfigItem
    {
        public int SrcId;

        public List<ScriptableObject> ModeConfigList = new List<ScriptableObject>();
        
    }
}
