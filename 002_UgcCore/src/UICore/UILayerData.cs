/*
 * Name names the layer's container object in UILayer, and Index is stored alongside it.
 */
using System;

namespace UgcCore.UICore
{
    public class UILayerData
    {
        public string Name;
        public int Index;
    }
}
