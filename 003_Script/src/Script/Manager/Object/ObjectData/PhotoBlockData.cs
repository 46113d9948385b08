/*
 * Block data that also stores a texture name.
 */
using Script.Module.Object.ObjectData;

namespace Script.Manager.Object.ObjectData
{
    public class PhotoBlockData : BlockData
    {
        public string TextureName;
    }
}
