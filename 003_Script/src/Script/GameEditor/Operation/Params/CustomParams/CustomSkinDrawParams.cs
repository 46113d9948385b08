/*
 * Data for a custom-skin block: its size, an image relative path and an image id.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Script.GameEditor.Operation.Params.CustomParams
{
    public class CustomSkinDrawParams
    {
        public Vector2 Size;
        public string ImageRelativePath;
        public int ImageSrcID;
    }
}
