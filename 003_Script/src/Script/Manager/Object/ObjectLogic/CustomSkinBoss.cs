/*
 * A boss block drawn with a user-supplied sprite instead of its model. ContentUpdated adds a
 * SpriteNode child with a SpriteRenderer, hides every other renderer under the content and has a
 * CustomSkinHandler load the skin, which OnSkinLoaded scales to Size. When a boss preset index is
 * set, the preset's animator data comes from the boss_presets_data config. Other content children
 * are then destroyed, and the preset's model is loaded under the content with colliders removed
 * and renderers hidden. The animator component is replaced at end of frame. Death hides the
 * sprite, and the restore methods show it again.
 */
using System;
using Newtonsoft.Json;
using Script.Config.ConfigData;
using Script.GameLogic.CustomSkin;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic.BossBlockV2;
using UgcCore.Interfaces;
using UnityEngine;
using Vector3 = UnityEngine.Vector3;

namespace Script.Manager.Object.ObjectLogic
{
    public class CustomSkinBoss : BossBlock, ICustomSkinBlock
    {
        private readonly CustomSkinHandler _skinHandler;
        private readonly CustomSkinBossData _blockData;
        private SpriteRenderer _spriteRenderer;
        private GameObject _spriteNode;
        private AnimatorData _customSkinBossAnimatorData;

        public CustomSkinBoss(CustomSkinBossData objectData) : base(objectData)
        {
            _blockData = objectData;
            _skinHandler = new CustomSkinHandler(this, objectData);
            _skinHandler.SkinLoadedEvent += OnSkinLoaded;
        }

        protected override void LoadRealContent(int srcId = -1)
        {
            base.LoadRealContent(srcId);
            // An index of -1 or lower means no preset, and the base content stays.
            if (_blockData.bossPresetIdx > -1)
            {
                RemoveOldContent();
                var bossPreset = DataConfigManager.GetInstance().GetConfigData<PhysicsBossPresetSettings>("boss_presets_data");
                // The preset's config JSON is parsed with JsonUtility, and its srcId picks the
                // model to load.
                _customSkinBossAnimatorData = JsonUtility.FromJson<AnimatorData>(bossPreset.bossPresetItems[_blockData.bossPresetIdx].setting.configJson);
                AddNewContent(_customSkinBossAnimatorData.srcId);
            }
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _spriteNode = new GameObject("SpriteNode");
            _spriteNode.transform.parent = _content.transform;
            _spriteNode.transform.localPosition = Vector3.zero;
            // Runs before the SpriteRenderer is added, so only the sprite stays visible.
            foreach (var rend in _content.GetComponentsInChildren<Renderer>())
            {
                rend.enabled = false;
            }

            _spriteRenderer = _spriteNode.AddComponent<SpriteRenderer>();
            _skinHandler.LoadCustomSkin();
            // Replaces the animator's death callback so death hides the sprite.
            _physicsItemAnimator.onDeath = HandleOnDeath;
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            if (_customSkinBossAnimatorData != null)
            {
                // Preset animator data is passed in after the base play setup.
                _physicsItemAnimator.SetData(_customSkinBossAnimatorData);
            }

            // An index of -1 keeps the default bullet; other values index bulletPresetItems in the
            // same config.
            if (_blockData.bulletModelIdx > -1)
            {
                var bulletPreset = DataConfigManager.GetInstance().GetConfigData<PhysicsBossPresetSettings>("boss_presets_data");
                var prefab = bulletPreset.bulletPresetItems[_blockData.bulletModelIdx].prefab;
                _physicsItemAnimator.SetCustomBulletPrefab(prefab);
            }
        }

        private void HandleOnDeath()
        {
            _spriteRenderer.enabled = false;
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

        public void SetCustomData(object customParam)
        {
            _skinHandler.SetCustomData(customParam);
        }

        public override void RestoreToEdit()
        {
            base.RestoreToEdit();
            _spriteRenderer.enabled = true;
        }

        public override void RestoreToPlay()
        {
            base.RestoreToPlay();
            _spriteRenderer.enabled = true;
        }

        public int GetBossPresetIndex()
        {
            return _blockData.bossPresetIdx;
        }

        public int GetBulletModelIndex()
        {
            return _blockData.bulletModelIdx;
        }

        public void SetBossPresetIndex(int idx)
        {
            // Only a changed index reloads content; the same value does nothing.
            if (_blockData.bossPresetIdx != idx)
            {
                _blockData.bossPresetIdx = idx;
                RemoveOldContent();
                var bossPreset = DataConfigManager.GetInstance().GetConfigData<PhysicsBossPresetSettings>("boss_presets_data");
                _customSkinBossAnimatorData = JsonUtility.FromJson<AnimatorData>(bossPreset.bossPresetItems[idx].setting.configJson);
                AddNewContent(_customSkinBossAnimatorData.srcId);
            }
        }

        public void SetBulletModelIndex(int idx)
        {
            _blockData.bulletModelIdx = idx;
        }

        private void AddNewContent(int srcId)
        {
            GameManager.GetInstance().GetApplication().GetGameResourcesLoader().LoadObjectSource(srcId, (obj) =>
            {
                var newContent = UnityEngine.Object.Instantiate(obj.GetLoadedResource() as GameObject);
                newContent.transform.parent = _content.transform;
                newContent.transform.localPosition = Vector3.zero;
                // Colliders on the loaded model are destroyed and its renderers hidden, so only
                // its hierarchy remains beside the sprite.
                foreach (var collider in newContent.GetComponentsInChildren<Collider>())
                {
                    UnityEngine.Object.Destroy(collider);
                }

                foreach (var rend in newContent.GetComponentsInChildren<Renderer>())
                {
                    rend.enabled = false;
                }

                // Deferred to end of frame, where the old animator is destroyed, a new
                // PhysicsItemAnimatorNPC is added with the death hook restored, and OnLocated
                // runs.
                PhysicsController.instance.WaitForEndOfFrameToExecute(() =>
                {
                    if (_physicsItemAnimator != null)
                    {
                        UnityEngine.Object.Destroy(_physicsItemAnimator);
                    }

                    _physicsItemAnimator = _content.gameObject.AddComponent<PhysicsItemAnimatorNPC>();
                    _physicsItemAnimator.onDeath = HandleOnDeath;
                    OnLocated();
                });
            });
        }

        private void RemoveOldContent()
        {
            // Skips the SpriteNode by comparing against the sprite renderer's object. Unity defers
            // Destroy until after the update, so childCount and indices stay stable during the
            // loop.
            for (var i = 0; i < _content.transform.childCount; ++i)
            {
                if (_content.transform.GetChild(i).gameObject != _spriteRenderer.gameObject)
                {
                    UnityEngine.Object.Destroy(_content.transform.GetChild(i).gameObject);
                }
            }
        }

        public void SetBossHp(int hp)
        {
            _blockData.hp = hp;
        }

        public int GetBossHp()
        {
            // Example: hp 0 falls back to the preset's hp, or to GetAnimatorData().hp when no
            // preset data was loaded; any positive stored hp is returned as is.
            if (_blockData.hp > 0)
            {
                return _blockData.hp;
            }

            if (_customSkinBossAnimatorData == null)
            {
                return GetAnimatorData().hp;
            }

            return _customSkinBossAnimatorData.hp;
        }

        private void OnSkinLoaded()
        {
            // Scales the SpriteNode rather than the content, so the model under the content keeps
            // its scale; example: Size.y 3 with a 150-pixel texture gives 100 * 3 / 150 = 2.
            _spriteNode.transform.localScale =
                new Vector3(
                    100 * _blockData.Size.x / _spriteRenderer.sprite.texture.width,
                    100 * _blockData.Size.y / _spriteRenderer.sprite.texture.height,
                    1);
        }

        public override void Destroy()
        {
            base.Destroy();
            _skinHandler.Destroy();
        }
    }
}
