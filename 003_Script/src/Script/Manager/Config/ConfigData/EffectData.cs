/*
 * Serializable effect entry with an id, source name and max count.
 */
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    [System.Serializable]
    public class EffectData
    {
        public int Id;
        public string SourceName;
        public int MaxCount;
    }
}
