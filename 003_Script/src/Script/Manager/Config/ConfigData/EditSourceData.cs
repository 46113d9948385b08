/*
 * Settable property bag implementing IResourceData, carrying a sprite icon, size text, name,
 * details and an unselect flag.
 */
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    class EditSourceData : IResourceData
    {
        public Sprite Icon { get; set; }
        public string Size { get; set; }
        public string Name { get; set; }
        public string Details { get; set; }
        public bool Unselect { get; set; }
    }
}
