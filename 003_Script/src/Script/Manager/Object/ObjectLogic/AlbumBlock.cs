/*
 * A block that shows a level-specific image. When its content is built, it looks up the album
 * entry for its source id in the level's custom block data. It loads that image file into a new
 * texture and puts it on the block's material. With no entry, the block keeps its default look.
 * Album blocks report that they cannot be grouped.
 */
using System.Collections.Generic;
using Script.Manager.Level;
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class AlbumBlock : Block
    {
        Material _material;
        public AlbumBlock(PhotoBlockData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();

            // Reading .material gives this renderer its own material instance, so setting the
            // texture does not change other blocks using the same material.
            _material = _content.GetComponent<MeshRenderer>().material;

            Dictionary<int, CustomBlockSaveItem> albumDataDic = LevelManager.GetInstance().GetLevelHandler().GetCustomBlockData().AlbumBlock;
            if (!albumDataDic.ContainsKey(GetSrcId()))
            {
                return;
            }
            
            CustomBlockSaveItem data = albumDataDic[GetSrcId()];
            var imageBytes =
                new LevelSourceHandler("").GetImage(data.FileName);

            // The 908 by 908 size is only a starting point: LoadImage resizes the texture to the
            // loaded image.
            var tex = new Texture2D(908, 908);
            tex.LoadImage(imageBytes);
            _material.mainTexture = tex;
            _content.GetComponent<MeshRenderer>().sharedMaterial = _material;
        }

        public override bool CanGroup()
        {
            return false;
        }
    }
}
