/*
 * Plays configured visual effects either on the stage effect container or in front of the game
 * camera, caching entities in one list per effect id. On init it reads the effect_data config,
 * looks up both containers, hooks the level edit-quit and play-quit events to clear the cache, and
 * plays four common effects once to create their entities. Both play methods return the entity, so
 * a caller passing immediately as false can start it later.
 */
using System.Collections.Generic;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Level;
using UgcCore.CameraCore;
using UgcCore.Effects;
using UnityEngine;

namespace Script.Module.Effects
{
    public class EffectModule : GameModuleBase
    {
        private EffectConfigData _effectConfig;
        private const int MaxPoolSize = 10;
        /// <summary>
        /// Maps an effect config id to its cached entities.
        /// </summary>
        private readonly Dictionary<int, List<EffectEntity>> _effectCachePool = new Dictionary<int, List<EffectEntity>>();
        private IEffectContainer _stageEffectContainer;
        private IEffectContainer _gameCameraContainer;
        private GameCamera _gameCamera;

        protected override void OnInited()
        {
            base.OnInited();
            _effectConfig = GetManager<DataConfigManager>().GetConfigData<EffectConfigData>("effect_data");
            _stageEffectContainer = _gameApplication.AppStage.GetContainer<StageEffectContainer>();
            _gameCamera = _gameApplication.AppCamera;
            _gameCameraContainer = _gameCamera.GetEffectContainer();
            LevelManager.GetInstance().LevelEditQuitEvent += OnQuitLevel;
            LevelManager.GetInstance().LevelPlayQuitEvent += OnQuitLevel;
            PreInited();
        }

        private void PreInited()
        {
            // Position (-999, -999) creates and caches these entities ahead of their first real
            // use.
            PlayCameraEffect(EffectDefine.ClickScreenEffect, new Vector2(-999, -999), CameraEffectDepthDefine.Top, true);
            PlayStageEffect(EffectDefine.JumpDust, new Vector2(-999, -999), true);
            PlayStageEffect(EffectDefine.GroundDust, new Vector2(-999, -999), true);
            PlayCameraEffect(EffectDefine.HighSpeedScreenLine, new Vector2(-999, -999), CameraEffectDepthDefine.ObjectAndDecoration, true);
        }

        public EffectEntity PlayStageEffect(EffectDefine effectDefine, Vector2 stagePosition, bool immediately = true)
        {
            var effectData = _effectConfig.GetEffectData((int) effectDefine);
            var entity = GetEffectEntity(effectData);
            AddEffectToContainer(entity, _stageEffectContainer, stagePosition);
            // With immediately false, the entity is positioned and added to the container but not
            // started, and the caller must call Play.
            if (immediately) //立刻播放
            {
                entity.Play();
            }

            return entity;
        }

        public EffectEntity PlayCameraEffect(EffectDefine effectDefine, Vector2 offset, CameraEffectDepthDefine depth, bool immediately = true)
        {
            var effectData = _effectConfig.GetEffectData((int)effectDefine);
            var entity = GetEffectEntity(effectData);
            // The 2D offset supplies x and y, and the depth supplies z; for example, offset (2, 3)
            // at Top gives (2, 3, 1).
            var position = (Vector3) offset + Vector3.forward * GetPositionYByDepth(depth);
            AddEffectToContainer(entity, _gameCameraContainer, position);
            if (immediately)
            {
                entity.Play();
            }

            return entity;
        }

        /// <summary>
        /// The returned value is applied along Vector3.forward as z: Top 1, ObjectAndDecoration 13,
        /// DecorationAndBackground 30, and 0 for any other depth.
        /// </summary>
        private float GetPositionYByDepth(CameraEffectDepthDefine depth)
        {
            switch (depth)
            {
                case CameraEffectDepthDefine.Top:
                    return 1.0f;
                case CameraEffectDepthDefine.ObjectAndDecoration:
                    return 13.0f;
                case CameraEffectDepthDefine.DecorationAndBackground:
                    return 30.0f;
                default:
                    return 0;
            }
        }


        private void AddEffectToContainer(EffectEntity entity, IEffectContainer container, Vector3 position)
        {
            entity.SetPosition(position);
            container.AddEffect(entity);
        }

        private EffectEntity GetEffectEntity(EffectData effectData)
        {
            // An id seen before returns the first entity in its list, so repeated plays of one
            // effect reuse and reposition that entity.
            if (_effectCachePool.TryGetValue(effectData.Id, out var list))
            {
                if (list.Count > 0)
                {
                    return list[0];
                }

                if (list.Count < Mathf.Min(MaxPoolSize - 1, effectData.MaxCount))
                {
                    var entity = new EffectEntity(GetEntityData(effectData));
                    list.Add(entity);
                    return entity;
                }
                else //超过最大限制，循环使用
                {
                    list[0].Stop();
                }
                return list[0];
            }

            // The first request for an id builds an entity from config and starts the id's list
            // with it.
            list = new List<EffectEntity>();
            var targetEntity = new EffectEntity(GetEntityData(effectData));
            list.Add(targetEntity);
            _effectCachePool.Add(effectData.Id, list);

            return targetEntity;
        }

        /// <summary>
        /// Builds the load data from the config's SourceName under the root returned by
        /// GameConfigData.GetEffectRootPath("").
        /// </summary>
        private EffectEntityData GetEntityData(EffectData effectData)
        {
            return new EffectEntityData()
            {
                SourceName = effectData.SourceName,
                SourcePath = GameConfigData.GetEffectRootPath("")
            };
        }

        /// <summary>
        /// Destroys every cached entity, then empties the cache, so effects played after a level
        /// quit are rebuilt from config, including the four created at init.
        /// </summary>
        private void ClearAll()
        {
            foreach (var list in _effectCachePool.Values)
            {
                foreach (var entity in list)
                {
                    entity.Destroy();
                }
            }
            _effectCachePool.Clear();
        }

        private void OnQuitLevel()
        {
            ClearAll();
        }
    }
}
