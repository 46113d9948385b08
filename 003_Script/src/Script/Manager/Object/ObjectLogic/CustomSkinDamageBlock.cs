/*
 * Adds a user-supplied skin to a damage block through a CustomSkinHandler made in the constructor,
 * whose SkinLoadedEvent triggers a rescale of _content. Each ContentUpdated caches the content's
 * SpriteRenderer and starts a load. ReloadCustomSkin can swap the image path on the shared block
 * data before loading again, and GetSkinFullName reports that path.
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
    public class CustomSkinDamageBlock: DamageBlock, ICustomSkinBlock
    {
        private PhysicsItemDestructibleWoodenbox _physicsItemDestructibleWoodenbox;
        private ParticleSystem _breakEffect;
        private SpriteRenderer _spriteRenderer;
        private CustomSkinHandler _skinHandler;
        private CustomSkinDamageBlockData _blockData;

        public CustomSkinDamageBlock(CustomSkinDamageBlockData objectData):base(objectData)
        {
            this._blockData = objectData;
            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        private void OnSkinLoaded()
        {
            // Scale per axis is 100 * Size / texture pixels. For example, Size.y 4 on a
            // 200-pixel-high texture gives a y scale of 2.
            _content.transform.localScale = new Vector3(100 * _blockData.Size.x / _spriteRenderer.sprite.texture.width, 100 * _blockData.Size.y / _spriteRenderer.sprite.texture.height, 1);
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // Fetched before LoadCustomSkin because OnSkinLoaded dereferences it.
            _spriteRenderer = _content.GetComponent<SpriteRenderer>();
            _skinHandler.LoadCustomSkin();
        }

		public void ReloadCustomSkin(string imageName = "")
        {
            // A null or empty name keeps the current ImagePath and simply reloads it. Any other
            // name overwrites ImagePath, which the handler was given in the constructor, so the
            // new path is what gets loaded.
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
            // This stays null until ContentUpdated has run.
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
