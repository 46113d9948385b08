/*
 * Describes a layer by index, name and depth as settable properties.
 */
using System;

namespace UgcCore.ObjectCore.Layer
{
    [Serializable]
    public class ObjectLayerData
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public int Depth { get; set; }
    }
}
