/*
 * Gives a spring a user-supplied skin through a CustomSkinHandler made in the constructor over the
 * spring's data. ContentUpdated caches the content's SpriteRenderer and starts a skin load. When
 * SkinLoadedEvent fires, OnSkinLoaded scales _content to 100 * Size / texture pixels per axis.
 * ReloadCustomSkin may first overwrite ImagePath on the shared data.
 */
using System;

using UnityEngine;

using Script.GameLogic;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Module.Object.ObjectLogic;

using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore;
using Script.GameLogic.CustomSkin;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinSpringBlock : Spring, ICustomSkinBlock
    {
        private SpriteRenderer _spriteRenderer;
        protected CustomSkinSpringBlockData _blockData;
        private CustomSkinHandler _skinHandler;

        public CustomSkinSpringBlock(CustomSkinSpringBlockData objectData):base(objectData)
        {
            this._blockData = objectData;
            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        private void OnSkinLoaded()
        {
            // For example, Size.x 2 with a 200-pixel-wide texture gives x scale 1, and z stays 1.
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
            // Looked up first, since the loaded-skin callback reads this renderer's sprite.
            _spriteRenderer = _content.GetComponent<SpriteRenderer>();
            _skinHandler.LoadCustomSkin();
        }

        public void ReloadCustomSkin(string imageName = "")
        {
            // A null or empty name reloads the current image. Any other name becomes the new
            // ImagePath before loading.
            if(!string.IsNullOrEmpty(imageName))
            {
                _blockData.ImagePath = imageName;
            }
            _skinHandler.LoadCustomSkin();
        }

        public string GetSkinFullName()
        {
            return _blockData.ImagePath;
        }

        public SpriteRenderer GetRenderer()
        {
            // Null until ContentUpdated has cached it.
            return _spriteRenderer;
        }

        public virtual void SetCustomData(object customParam)
        {
            _skinHandler.SetCustomData(customParam);
        }
    }
}
