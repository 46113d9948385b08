/*
 * Serializable record pairing a custom edit source type with its source id, description and
 * thumbnail name.
 */
using UnityEngine;

namespace Script.Manager.Config.ConfigData {
    [System.Serializable]
    public class CustomEditSourceItemData {
        public CustomEditSourceType SourceType;
        public string Description;
        public int SrcId;
        public string Thumb;
    }
}
