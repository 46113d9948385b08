/*
 * Lets a decoration show a user-supplied skin. A CustomSkinHandler, created in the constructor,
 * loads the image once ContentUpdated has cached the content's SpriteRenderer. Its SkinLoadedEvent
 * makes OnSkinLoaded rescale _content from the block's Size and the texture's pixel size.
 * ReloadCustomSkin hands the name straight to the handler rather than editing the data here.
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
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinDecorationBlock : Decoration, ICustomSkinBlock
    {
        private SpriteRenderer _spriteRenderer;
        protected CustomSkinDecorateData _blockData;
        private CustomSkinHandler _skinHandler;

        public CustomSkinDecorationBlock(CustomSkinDecorateData objectData) : base(objectData)
        {
            this._blockData = objectData;
            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        private void OnSkinLoaded()
        {
            // Per axis: 100 * Size / texture pixels. For example, Size.x 3 with a 300-pixel-wide
            // texture gives a scale of 1.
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
            // Cached first, since the loaded-skin callback reads this renderer's sprite.
            _spriteRenderer = _content.GetComponent<SpriteRenderer>();
            _skinHandler.LoadCustomSkin();
        }

        public void ReloadCustomSkin(string imageName = "")
        {
            // The name, empty or not, is passed unchanged, and the handler decides what an empty
            // name means.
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
