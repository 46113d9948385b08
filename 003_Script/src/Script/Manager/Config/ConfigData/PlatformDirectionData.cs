/*
 * ScriptableObject holding platform direction settings and platform source ids, both read by
 * index.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class PlatformDirectionData : ScriptableObject
    {
        public List<PhysicsPlatformSettings> PlatformDirectionList;
        public List<int> PlatformSrcList;

        public PhysicsPlatformSettings GetCurrentSetting(int index)
        {
            return PlatformDirectionList[index];
        }

        /// <summary>
        /// Advances the caller's index and wraps it by the direction count, so with four settings
        /// index 3 becomes 0; an empty list divides by zero.
        /// </summary>
        public void IncreaseIndex(ref int index)
        {
            index = (++index) % PlatformDirectionList.Count;
        }

        public int GetCurrentSrc(int index)
        {
            return PlatformSrcList[index];
        }
    }
}
