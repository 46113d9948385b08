/*
 * Adds a user-supplied skin to a flamethrower. The constructor builds a CustomSkinHandler over the
 * block data and listens for SkinLoadedEvent. ContentUpdated caches the content's SpriteRenderer
 * and then loads. On load, _content is scaled so each axis equals 100 * Size / texture pixels.
 * ReloadCustomSkin may first replace the image path on the shared data.
 */
using System;
using UnityEngine;

using Script.GameLogic;
using Script.Manager.Game;
using Script.Manager.Object.ObjectData;
using Script.Module.Object.ObjectLogic;

using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore;
using Script.GameLogic.CustomSkin;
using PhysicsProject;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinFlamethrower : Flamethrower, ICustomSkinBlock
    {
        private SpriteRenderer _spriteRenderer;
        protected CustomSkinBlockData _blockData;
        private CustomSkinHandler _skinHandler;

        public CustomSkinFlamethrower(CustomSkinBlockData objectData) : base(objectData)
        {
            this._blockData = objectData;
            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        private void OnSkinLoaded()
        {
            // For example, Size.x 5 with a 250-pixel-wide texture gives an x scale of 2, and z is
            // left at 1.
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
            // Set before loading because the load callback reads _spriteRenderer.sprite.
            _spriteRenderer = _content.GetComponent<SpriteRenderer>();
            _skinHandler.LoadCustomSkin();
        }

        public void ReloadCustomSkin(string imageName = "")
        {
            // An empty or null name reloads the existing ImagePath. Any other name replaces it,
            // and the handler sees the change because it holds the same data object.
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
            return _spriteRenderer;
        }

        public virtual void SetCustomData(object customParam)
        {
            _skinHandler.SetCustomData(customParam);
        }
    }
}
