/*
 * Gives an enemy a user-supplied skin by pairing it with a CustomSkinHandler built in the
 * constructor over the same data object. ContentUpdated caches the content's SpriteRenderer and
 * starts a load. When the handler reports success, OnSkinLoaded sizes _content from the enemy's
 * Size and the texture dimensions. Reloads are delegated to the handler with the given name.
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
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinEnemy : Enemy, ICustomSkinBlock
    {
        private SpriteRenderer _spriteRenderer;
        protected CustomSkinEnemyData _blockData;
        private CustomSkinHandler _skinHandler;

        public CustomSkinEnemy(CustomSkinEnemyData customSkinBlockData) : base(customSkinBlockData)
        {
            this._blockData = customSkinBlockData;
            _skinHandler = new CustomSkinHandler(this, customSkinBlockData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        private void OnSkinLoaded()
        {
            // For example, Size.y 1 on a 50-pixel-high texture gives 100 * 1 / 50 = 2 on y.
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
            _spriteRenderer = _content.GetComponent<SpriteRenderer>();
            // The renderer is looked up first because OnSkinLoaded needs its sprite.
            _skinHandler.LoadCustomSkin();
        }

        public void ReloadCustomSkin(string imageName = "")
        {
            // The name goes to the handler as given, including the empty default.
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
