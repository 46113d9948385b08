/*
 * Gives a giant block a user-supplied skin through a CustomSkinHandler that shares the block's
 * data. Each ContentUpdated caches the content's SpriteRenderer and starts a load. SkinLoadedEvent
 * then resizes _content from Size and the loaded texture. ReloadCustomSkin can change ImagePath
 * before loading again, and Destroy tears down the base object before the handler.
 */
using System;

using UnityEngine;

using Script.GameLogic;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Object.ObjectData;
using Script.Module.Object.ObjectLogic;

using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore;
using Script.GameLogic.CustomSkin;
using PhysicsProject;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinGiantBlock : GiantBlock, ICustomSkinBlock
    {
        private SpriteRenderer _spriteRenderer;
        protected CustomSkinGiantBlockData _blockData;
        private CustomSkinHandler _skinHandler;

        public CustomSkinGiantBlock(CustomSkinGiantBlockData objectData):base(objectData)
        {
            this._blockData = objectData;
            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // OnSkinLoaded depends on this renderer, so it is fetched ahead of the load.
            _spriteRenderer = _content.GetComponent<SpriteRenderer>();
            _skinHandler.LoadCustomSkin();
        }

        private void OnSkinLoaded()
        {
            // Scale per axis is 100 * Size / texture pixels. For example, Size.x 4 on a 400-pixel
            // texture gives 1.
            _content.transform.localScale = new Vector3(100 * _blockData.Size.x / _spriteRenderer.sprite.texture.width, 100 * _blockData.Size.y / _spriteRenderer.sprite.texture.height, 1);
        }

		public void ReloadCustomSkin(string imageName = "")
        {
            // With an empty or null name the current image is reloaded. Otherwise the new name
            // becomes ImagePath and is what GetSkinFullName returns afterwards.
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

        public override void Destroy()
        {
            base.Destroy();
            _skinHandler.Destroy();
        }
    }
}
