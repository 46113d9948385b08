/*
 * Custom block data for a symbol sprite, adding sprite name, z order and scale.
 */
using System;
using Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements;
using UnityEngine;

namespace Script.Manager.Object.ObjectData
{
    [Serializable]
    public class CustomSymbolBlockData : CustomBlockData
    {
        public string spriteName;
        public float zOrder = 0;
        public float scale = 1;
        /// <summary>
        /// new hides an inherited member of this name, so code reading it through a base-type
        /// reference does not see this (0, 0, 4.6) default.
        /// </summary>
        public new Vector3 offset = new Vector3(0, 0, 4.6f);
    }
}
