/*
 * A block that shows a user-supplied skin through a SpriteRenderer on its content. A
 * CustomSkinHandler created in the constructor does the loading, and ContentUpdated grabs the
 * renderer before asking the handler to load. When the handler raises SkinLoadedEvent, the content
 * is scaled so the sprite fills the stored Size. Destroy also destroys the handler.
 */
using System;
using Script.Config;
using Script.GameLogic.CustomSkin;
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinBlock : Block, ICustomSkinBlock
    {
        private SpriteRenderer _spriteRenderer;
        
        protected CustomSkinBlockData _blockData;

        private CustomSkinHandler _skinHandler;

        public CustomSkinBlock(CustomSkinBlockData objectData) : base(objectData)
        {
            _blockData = objectData;

            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        private void OnSkinLoaded()
        {
            // 100 times the size over the texture's pixel size; example: Size.x 2 with a
            // 200-pixel-wide texture gives scale x 100 * 2 / 200 = 1.
            _content.transform.localScale =
                new Vector3(
                    100 * _blockData.Size.x / _spriteRenderer.sprite.texture.width,
                    100 * _blockData.Size.y / _spriteRenderer.sprite.texture.height,
                    1);
        }

        public override void Destroy()
        {
            base.Destroy();
            _skinHandler.Destroy();
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _spriteRenderer = _content.GetComponent<SpriteRenderer>();
            _skinHandler.LoadCustomSkin();
        }

        public void ReloadCustomSkin(string imageName = "")
        {
            _skinHandler.ReloadCustomSkin(imageName);
        }

        public string GetSkinFullName()
        {
            return _blockData.ImagePath;
        }

        public SpriteRenderer GetRenderer()
        {
            return _spriteRenderer;
        }

        public void SetCustomData(object customParam)
        {
            _skinHandler.SetCustomData(customParam);
        }
    }
}
