/*
 * Puts a user-supplied skin on a Damager object. The constructor wires a CustomSkinHandler to the
 * shared block data and to OnSkinLoaded. ContentUpdated caches the content's SpriteRenderer and
 * then asks the handler to load. Once loaded, _content is rescaled from Size and the texture size.
 * Teardown destroys the base object first and then the handler.
 */
using System;

using UnityEngine;

using Script.GameLogic;
using Script.Manager.Object.ObjectData;
using Script.Manager.Game;
using Script.Module.Object.ObjectLogic;

using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore;
using Script.GameLogic.CustomSkin;
using PhysicsProject;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinDamagerBlock: Script.Module.Object.ObjectLogic.Damager, ICustomSkinBlock
    {
        private SpriteRenderer _spriteRenderer;
        private CustomSkinHandler _skinHandler;
        private CustomSkinDamagerBlockData _blockData;

        public CustomSkinDamagerBlock(CustomSkinDamagerBlockData objectData):base(objectData)
        {
            this._blockData = objectData;
            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // OnSkinLoaded uses this renderer's sprite, so it must be set before the load is
            // started.
            _spriteRenderer = _content.GetComponent<SpriteRenderer>();
            _skinHandler.LoadCustomSkin();
        }

        private void OnSkinLoaded()
        {
            // The result is 100 * Size / texture pixels on x and y, with z at 1. For example,
            // Size.x 2 and a 100-pixel texture give 2.
            _content.transform.localScale = new Vector3(100 * _blockData.Size.x / _spriteRenderer.sprite.texture.width, 100 * _blockData.Size.y / _spriteRenderer.sprite.texture.height, 1);
        }

		public void ReloadCustomSkin(string imageName = "")
        {
            // An empty or null name reloads the current ImagePath. Otherwise the path on the data
            // shared with the handler is replaced first.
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
            // Returns null before the first ContentUpdated.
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
