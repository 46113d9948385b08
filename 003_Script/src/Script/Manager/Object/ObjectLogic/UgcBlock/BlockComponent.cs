/*
 * Attaches a piece's data and its own material property block to that piece's GameObject.
 */
using System;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic.UgcBlock
{
    public class BlockComponent : MonoBehaviour
    {
        public MaterialPropertyBlock materialPropertyBlock;
        public BlockData blockData = new BlockData();
    }
}
