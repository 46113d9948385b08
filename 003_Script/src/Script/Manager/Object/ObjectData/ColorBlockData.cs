/*
 * Panel-editable block data holding a current and a previous color, both white at first, and a
 * fade-out length.
 */
using System;
using Script.Module.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectData
{
    public class ColorBlockData : EditObjectData, Script.Interfaces.IPanelEditableData
    {
        public Color currentColor = Color.white;
        public Color prevColor = Color.white;
        public float fadeOutLength = 1f;
    }
}
