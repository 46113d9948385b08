/*
 * Gives a breakable stone a user-supplied skin through a CustomSkinHandler that the constructor
 * creates and subscribes to. Each ContentUpdated caches the SpriteRenderer of _content and then
 * starts a skin load. When the handler raises SkinLoadedEvent, OnSkinLoaded rescales _content from
 * the block's Size and the loaded texture's pixel size. Reloads, custom data and teardown are all
 * passed on to that same handler.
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
using Script.Manager.Object.ObjectData;
using PhysicsProject;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinBreakableStone : BreakableStone, ICustomSkinBlock
    {
        private SpriteRenderer _spriteRenderer;
        protected CustomSkinBlockData _blockData;
        private CustomSkinHandler _skinHandler;

        public CustomSkinBreakableStone(CustomSkinBlockData objectData):base(objectData)
        {
            this._blockData = objectData;
            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        private void OnSkinLoaded()
        {
           // Each axis is 100 * Size / texture pixels. For example, Size.x 3 with a 150-pixel-wide
           // texture gives an x scale of 2, while z stays 1.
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
            // OnSkinLoaded reads this renderer, so it is cached before the load starts.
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

        protected override void ContentSkinVisible(bool visible)
        {
            // Unity's object test is false for a null or destroyed renderer, so hiding before
            // content exists does nothing.
            if (_spriteRenderer)
            {
                _spriteRenderer.enabled = visible;
            }
        }

        public void SetCustomData(object customParam)
        {
            _skinHandler.SetCustomData(customParam);
        }
    }
}
