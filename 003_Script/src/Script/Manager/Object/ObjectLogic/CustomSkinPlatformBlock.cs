/*
 * Applies a user-supplied skin to a platform. The constructor builds a CustomSkinHandler over the
 * same data and subscribes OnSkinLoaded. On each ContentUpdated the content's SpriteRenderer is
 * cached and a load begins. When loading finishes, _content is rescaled from Size and the
 * texture's pixel size. ReloadCustomSkin defers entirely to the handler.
 */
using System;

using UnityEngine;

using Script.GameLogic;
using Script.Manager.Game;
using Script.Manager.Object.ObjectData;
using Script.Module.Object.ObjectLogic;
using PhysicsProject;

using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore;
using Script.GameLogic.CustomSkin;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinPlatformBlock : Platform, ICustomSkinBlock
    {
        private SpriteRenderer _spriteRenderer;
        protected CustomSkinPlatformBlockData _blockData;
        private CustomSkinHandler _skinHandler;

        public CustomSkinPlatformBlock(CustomSkinPlatformBlockData objectData):base(objectData)
        {
            this._blockData = objectData;
            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        private void OnSkinLoaded()
        {
            // For example, Size.x 6 and a 300-pixel-wide texture give 100 * 6 / 300 = 2 on x.
            _content.transform.localScale = new Vector3(100 * _blockData.Size.x / _spriteRenderer.sprite.texture.width, 100 * _blockData.Size.y / _spriteRenderer.sprite.texture.height, 1);
        }

        public override void Destroy()
        {
            base.Destroy();
            _skinHandler.Destroy();
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // Cached before the load, because OnSkinLoaded reads its sprite.
            _spriteRenderer = _content.GetComponent<SpriteRenderer>();
            _skinHandler.LoadCustomSkin();
        }

        public void ReloadCustomSkin(string imageName = "")
        {
            // The name, empty default included, is forwarded untouched to the handler.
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
