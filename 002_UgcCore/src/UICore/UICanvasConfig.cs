/*
 * Settings for UICanvas: the layer definitions, and a reference resolution where a zero width
 * keeps the scaler's default.
 */
using System.Collections.Generic;
using UgcCore.GameApplicationCore;
using UnityEngine;

namespace UgcCore.UICore
{
    public sealed class UICanvasConfig : GameApplicationModuleData
    {
        public List<UILayerData> UILayerDataList;
        public Vector2 CanvasSize;
    }
}
