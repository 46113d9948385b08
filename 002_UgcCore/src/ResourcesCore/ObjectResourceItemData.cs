/*
 * Table rows for resources: a base with an id, a Location code, a path and a preload flag, and an
 * object variant that adds a Substitute string and integer dimensions mapped to x, y and z.
 */
using System;
using UnityEngine;

namespace UgcCore.ResourcesCore
{
    [Serializable]
    public class ObjectResourceItemData:ResourceItemData
    {
        public string Substitute;
        public int Width;
        public int Height;
        public int Length;
        public Vector3 GetSize()
        {
            return new Vector3(Width, Height, Length);
        }
    }

    public abstract class ResourceItemData
    {
        public int Id;
        public byte Location;
        public string Path;
        public bool IsPreLoad;
    }
}
