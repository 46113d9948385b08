/*
 * A block whose mesh shows a saved photo. On content load it looks up this block's source id in
 * the level's custom PhotoBlock map. If an entry is found, it reads that image file through a
 * local LevelSourceHandler, loads it into a texture and sets it on the renderer's material.
 */
using Script.Manager.Object.ObjectData;
using UnityEngine;
using System.Collections.Generic;
using Script.Manager.Level;
using LevelLoader = Script.Manager.Level.LevelLoader;

namespace Script.Manager.Object.ObjectLogic
{
    public class PhotoBlock : Block
    {
        private Material _material;

        public PhotoBlock(PhotoBlockData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();

            // Reading .material gives this renderer its own material instance, so setting the
            // texture does not change other blocks that share the original.
            _material = _content.GetComponent<MeshRenderer>().material;

            Dictionary<int, CustomBlockSaveItem> photoMap = LevelManager.GetInstance().GetLevelHandler().GetCustomBlockData().PhotoBlock;
            if (!photoMap.ContainsKey(GetSrcId()))
            {
                // Without an entry the block keeps its prefab material.
                return;
            }

            CustomBlockSaveItem saveItem = photoMap[GetSrcId()];
            LevelSourceHandler levelSourceHandler = new LevelSourceHandler(LevelLoader.LevelType.Local, "");
            byte[] texBytes = levelSourceHandler.GetImage(saveItem.FileName);
            Texture2D tex = new Texture2D(908, 908);
            // LoadImage resizes the texture to the image's own dimensions, so the 908 by 908 given
            // above is only the starting size.
            tex.LoadImage(texBytes);
            _material.mainTexture = tex;
            _content.GetComponent<MeshRenderer>().sharedMaterial = _material;
        }
        
        public override bool CanGroup() => false;

    }
}
