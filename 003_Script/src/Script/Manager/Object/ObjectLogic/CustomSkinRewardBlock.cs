/*
 * Gives a reward block a user-supplied skin. A CustomSkinHandler built in the constructor loads
 * the image after ContentUpdated has cached the content's SpriteRenderer. The handler's
 * SkinLoadedEvent rescales _content from Size and the texture size. Visibility changes from the
 * base class are mirrored onto the cached renderer, and ReloadCustomSkin can change the image path
 * first.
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
using Script.Manager.Game.State;
using PhysicsProject;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinRewardBlock : Reward, ICustomSkinBlock
    {
        private SpriteRenderer _spriteRenderer;
        protected CustomSkinRewardBlockData _blockData;
        private CustomSkinHandler _skinHandler;

        public CustomSkinRewardBlock(CustomSkinRewardBlockData objectData) : base(objectData)
        {
            this._blockData = objectData;
            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        private void OnSkinLoaded()
        {
            // Each axis is 100 * Size / texture pixels. For example, Size.y 3 on a 150-pixel
            // texture gives a y scale of 2.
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
            // OnSkinLoaded reads this renderer, so it is looked up before loading.
            _spriteRenderer = _content.GetComponent<SpriteRenderer>();
            _skinHandler.LoadCustomSkin();
        }

        public void ReloadCustomSkin(string imageName = "")
        {
            // An empty or null name keeps and reloads the current ImagePath. Otherwise the shared
            // data's path is replaced and then loaded.
            if (!string.IsNullOrEmpty(imageName))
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

        protected override void ContentVisible(bool visible)
        {
            // The base visibility logic runs first. The renderer is then switched too, and the
            // switch is skipped while it is null or destroyed, which includes before the first
            // ContentUpdated.
            base.ContentVisible(visible);
            if (_spriteRenderer)
            {
                _spriteRenderer.enabled = visible;
            }
        }
    }
}
