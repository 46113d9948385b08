/*
 * Maps each ObjectType to a logic class and a data class, then builds objects by reflection. It
 * creates the data from JSON or from a source id and position, and copies in collider and physics
 * config looked up by SrcId. It then constructs the logic object with the data as its single
 * constructor argument and adds it to the application's ObjectHolder. Init must run first, because
 * it loads the three config tables, caches GameManager and fills both maps, and lookups before
 * that hit null fields. ObjectTypes with no registered pair fall back to CommonObject and
 * CommonObjectData.
 */
using System;
using System.Collections.Generic;
using Script.Config.ConfigData;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Object.ObjectLogic.UgcBlock;
using Script.Module.Object.ObjectData;
using Script.Module.Object.ObjectLogic;
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.Manager.Object
{
    public class ObjectFactory
    {
        /// <summary>
        /// Makes Init run only once, so later calls keep the first loaded configs and maps.
        /// </summary>
        private bool _inited;
        private CollidableObjectConfigData _collidableObjectConfig;
        private EditSourceListData _editSourceList;
        private PhysicConfigData _physicConfig;
        /// <summary>
        /// Both maps are keyed by ObjectType, this one to the CoreObject subclass and the next to
        /// the data class. RegisterObject fills them during Init.
        /// </summary>
        private Dictionary<ObjectType, Type> _objectTypeDictionary;
        private Dictionary<ObjectType, Type> _objectDataTypeDictionary;

        /// <summary>
        /// Cached in Init. GetPlayer and every CreateObject overload use it to reach ObjectHolder.
        /// </summary>
        private GameManager _gameManager;

        public void Init()
        {
            if (_inited)
            {
                return;
            }

            _gameManager = GameManager.GetInstance();

            _collidableObjectConfig =
                DataConfigManager.GetInstance().GetConfigData<CollidableObjectConfigData>("collider_data");
            _editSourceList =
                DataConfigManager.GetInstance().GetConfigData<EditSourceListData>("edit_source_list_data");
            _physicConfig =
                DataConfigManager.GetInstance().GetConfigData<PhysicConfigData>("physic_config_data");

            // Both maps must exist before RegisterObject, which adds into them.
            _objectTypeDictionary = new Dictionary<ObjectType, Type>();
            _objectDataTypeDictionary = new Dictionary<ObjectType, Type>();


            RegisterObject();

            CheckAllTypeHasRegistered();

            _inited = true;
        }

        /// <summary>
        /// Several types share one data class. Flamethrower, Damager, EndPoint, ReviveCheckPoint
        /// and Turret all use CollidableObjectData, TextBlock and BottomTextBlock share
        /// TextBlockData, and Boss and EditableBoss share BossBlockJsonData. Only the logic class
        /// differs between them.
        /// </summary>
        private void RegisterObject()
        {
            AddObjectFactory<GroupBlock, GroupBlockData>(ObjectType.GroupBlock);
            AddObjectFactory<Block, Script.Module.Object.ObjectData.BlockData>(ObjectType.Block);
            AddObjectFactory<GiantBlock, GiantBlockData>(ObjectType.GiantBlock);
            AddObjectFactory<Enemy, EnemyData>(ObjectType.Enemy);
            AddObjectFactory<Platform, PlatformData>(ObjectType.Platform);
            AddObjectFactory<Reward, RewardData>(ObjectType.Reward);
            AddObjectFactory<Spring, SpringData>(ObjectType.Spring);
            AddObjectFactory<Rope, RopeData>(ObjectType.Rope);
            AddObjectFactory<DamageBlock, DamageBlockData>(ObjectType.DamageBlock);
            AddObjectFactory<Flamethrower, CollidableObjectData>(ObjectType.Flamethrower);
            AddObjectFactory<Damager, CollidableObjectData>(ObjectType.Damager);
            AddObjectFactory<Decoration, EditObjectData>(ObjectType.Decoration);
            AddObjectFactory<DecoDirection, DecoDirectionData>(ObjectType.DecoDirection);
            AddObjectFactory<BreakableStone, BreakableStoneData>(ObjectType.BreakableStone);
            AddObjectFactory<SoundTrigger, SoundTriggerData>(ObjectType.SoundTrigger);
            AddObjectFactory<Twinkle, TwinkleData>(ObjectType.Twinkle);
            AddObjectFactory<EditablePlatform, EditablePlatformData>(ObjectType.EditablePlatform);
            AddObjectFactory<Voice, VoiceData>(ObjectType.Voice);
            AddObjectFactory<Shake, ShakeData>(ObjectType.Shake);
            AddObjectFactory<JumpPoint, JumpPointData>(ObjectType.JumpPoint);
            AddObjectFactory<TextBlock, TextBlockData>(ObjectType.TextBlock);
            AddObjectFactory<BottomTextBlock, TextBlockData>(ObjectType.BottomTextBlock);
            AddObjectFactory<FlyEntry, FlyEntryData>(ObjectType.FlyEntry);
            AddObjectFactory<HumanEntry, HumanEntryData>(ObjectType.HumanEntry);
            AddObjectFactory<CombatEntry, CombatEntryData>(ObjectType.CombatEntry);
            AddObjectFactory<CombatExit, CombatExitData>(ObjectType.CombatExit);
            AddObjectFactory<ColorBlock, ColorBlockData>(ObjectType.ColorBlock);
            AddObjectFactory<BeatBlock, BeatData>(ObjectType.BeatBlock);
            AddObjectFactory<CustomBlock, CustomBlockData>(ObjectType.CustomBlock);
            AddObjectFactory<ContinuousBlock, ContinuousBlockData>(ObjectType.ContinuousBlock);
            AddObjectFactory<SpeedBlock, SpeedBlockData>(ObjectType.SpeedBlock);
            AddObjectFactory<StretchableWall, StretchableWallData>(ObjectType.StretchableWall);
            AddObjectFactory<CustomSymbolBlock, CustomSymbolBlockData>(ObjectType.CustomSymbolBlock);
            AddObjectFactory<UpDownPlatform, UpDownPlatformData>(ObjectType.UpDownPlatform);
            AddObjectFactory<SuperSpring, SuperSpringData>(ObjectType.SuperSpring);
            AddObjectFactory<SuperContinuousBlock, SuperContinuousBlockData>(ObjectType.SuperContinuousBlock);
            AddObjectFactory<SuperContinuousBlockController, SuperContinuousBlockControllerData>(ObjectType
                .SuperContinuousBlockController);
            AddObjectFactory<UgcBlock, UgcBlockData>(ObjectType.UgcBlock);
            AddObjectFactory<BossBlock, BossBlockJsonData>(ObjectType.Boss);
            AddObjectFactory<CustomSkinBlock, CustomSkinBlockData>(ObjectType.CustomSkinBlock);
            AddObjectFactory<CustomSkinDamagerBlock, CustomSkinDamagerBlockData>(ObjectType.CustomSkinDamager);
            AddObjectFactory<CustomSkinDecorationBlock, CustomSkinDecorateData>(ObjectType.CustomSkinDecoration);
            AddObjectFactory<CustomSkinGiantBlock, CustomSkinGiantBlockData>(ObjectType.CustomSkinGiantBlock);
            AddObjectFactory<CustomSkinSpringBlock, CustomSkinSpringBlockData>(ObjectType.CustomSkinSpringBlock);
            AddObjectFactory<CustomSkinRewardBlock, CustomSkinRewardBlockData>(ObjectType.CustomSkinRewardBlock);
            AddObjectFactory<CustomSkinPlatformBlock, CustomSkinPlatformBlockData>(ObjectType.CustomSkinPlatformBlock);
            AddObjectFactory<CustomSkinEnemy, CustomSkinEnemyData>(ObjectType.CustomSkinEnemy);
            AddObjectFactory<CustomSkinDamageBlock, CustomSkinDamageBlockData>(ObjectType.CustomSkinDamageBlock);
            AddObjectFactory<CustomSkinBreakableStone, CustomSkinBlockData>(ObjectType.CustomSkinBreakableStone);
            AddObjectFactory<CustomSkinFlamethrower, CustomSkinBlockData>(ObjectType.CustomSkinFlamethrower);
            AddObjectFactory<CustomSkinBoss, CustomSkinBossData>(ObjectType.CustomSkinBoss);
            AddObjectFactory<EndPoint, CollidableObjectData>(ObjectType.EndPoint);
            AddObjectFactory<ShootoutModeEntry, ShootoutModeEntryData>(ObjectType.ShootoutModeEntry);
            AddObjectFactory<ReviveCheckPoint, CollidableObjectData>(ObjectType.ReviveCheckPoint);
            AddObjectFactory<Turret, CollidableObjectData>(ObjectType.Turret);
            AddObjectFactory<EditableBoss, BossBlockJsonData>(ObjectType.EditableBoss);
        }

        private void CheckAllTypeHasRegistered()
        {
            foreach (ObjectType value in Enum.GetValues(typeof(ObjectType)))
            {
                _objectDataTypeDictionary.ContainsKey(value);
                _objectTypeDictionary.ContainsKey(value);
            }
        }

        /// <summary>
        /// Uses the default player physics data for LevelMode.None as both the SrcId source and
        /// PhysicsPlayerSettingsData, with the fixed Id -1. It runs AddConfigData before the Player
        /// is built, and each call builds and registers a new Player.
        /// </summary>
        public Player GetPlayer()
        {
            var playerConfig =
                DataConfigManager.GetInstance().GetDefaultPlayerData(LevelMode.None);
            PlayerObjectData playerObjectData = new PlayerObjectData(playerConfig.SrcId)
            {
                Id = -1,
                PhysicsPlayerSettingsData = playerConfig
            };
            AddConfigData(playerObjectData);
            Player player = new Player(playerObjectData);
            _gameManager.GetApplication().ObjectHolder.AddObject(player);
            return player;
        }
        
        /// <summary>
        /// 通过jsondata来创建物体
        /// </summary>
        public CoreObject CreateObject(ObjectType type, string dataString, bool isBinding = false)
        {
            try
            {
                // JsonUtility fills the registered data type. If that type is not an
                // EditObjectData, the cast gives null and the next line throws. That exception,
                // like any exception from the object construction below, is logged here and the
                // method returns null.
                EditObjectData editObjectData =
                    JsonUtility.FromJson(dataString, GetObjectDataType(type)) as EditObjectData;
                // The data's post-load step runs before config is attached and before the logic
                // object receives it.
                editObjectData.OnAfterDeserialize();
                AddConfigData(editObjectData);
                return CreateObject(type, editObjectData, isBinding);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>
        /// Unlike the other overloads, this one attaches no config, so the caller must pass data
        /// that is already prepared. Null data is allowed: the binding flag is skipped and null
        /// goes to the constructor.
        /// </summary>
        public CoreObject CreateObject(ObjectType type, EditObjectData coreObjectData, bool isBinding = false)
        {
            if (coreObjectData != null)
            {
                coreObjectData.IsBinding = isBinding;
            }
            // Activator needs a public constructor on the mapped type that accepts the data as its
            // one argument, otherwise it throws. Exceptions here are not caught in this overload.
            CoreObject coreObj = Activator.CreateInstance(GetObjectType(type),
                new object[] { coreObjectData }) as CoreObject;
            _gameManager.GetApplication().ObjectHolder.AddObject(coreObj);
            return coreObj;
        }

        public CoreObject CreateObject(ObjectType type, int srcId, Vector3 position)
        {
            // Builds blank data with the type's parameterless constructor. The method returns null
            // when the type is not an EditObjectData, and in that case nothing is added to
            // ObjectHolder.
            EditObjectData editObjectData =
                Activator.CreateInstance(GetObjectDataType(type)) as EditObjectData;
            if (editObjectData == null)
            {
                return null;
            }

            // SrcId must be set before AddConfigData, because both of its lookups use it. For
            // example, with srcId 5 the collider entry for 5 is copied in if the data derives from
            // CollidableObjectData.
            editObjectData.SrcId = srcId;
            editObjectData.Position = position;
            editObjectData.OnAfterDeserialize();
            AddConfigData(editObjectData);
            CoreObject coreObj = Activator.CreateInstance(GetObjectType(type),
                new object[] { editObjectData }) as CoreObject;
            _gameManager.GetApplication().ObjectHolder.AddObject(coreObj);
            return coreObj;
        }
        
        /// <summary>
        /// 通过jsonstring来获取ObjectData
        /// </summary>
        public T GetObjectData<T>(ObjectType objectType,string dataString) where T : EditObjectData
        {
            try
            {
                // Unlike CreateObject, this only parses the data. It attaches no config, builds no
                // object and logs nothing. If the registered data type is not T, the cast gives
                // null and the method returns null; a parse exception also leads to null.
                T editObjectData =
                    JsonUtility.FromJson(dataString, GetObjectDataType(objectType)) as T;
                editObjectData?.OnAfterDeserialize();
                return editObjectData;
            }
            catch (Exception e)
            {
            }
            return default(T);
        }

        /// <summary>
        /// Types with no entry get CommonObjectData, so parsing still succeeds with generic data.
        /// </summary>
        private Type GetObjectDataType(ObjectType type)
        {
            Type objectDataType;
            if (_objectDataTypeDictionary.TryGetValue(type, out objectDataType))
            {
                return objectDataType;
            }

            return typeof(CommonObjectData);
        }

        /// <summary>
        /// Types with no entry are built as CommonObject.
        /// </summary>
        private Type GetObjectType(ObjectType type)
        {
            Type objectType;
            if (_objectTypeDictionary.TryGetValue(type, out objectType))
            {
                return objectType;
            }

            return typeof(CommonObject);
        }
        

        /// <summary>
        /// The first registration for an ObjectType wins, and later calls with the same key leave
        /// both maps unchanged. The constraints keep the logic type a CoreObject and the data type
        /// a CoreObjectData.
        /// </summary>
        private void AddObjectFactory<T, U>(ObjectType typeEnum)
            where T : CoreObject
            where U : CoreObjectData
        {
            if (!_objectTypeDictionary.ContainsKey(typeEnum))
            {
                _objectTypeDictionary.Add(typeEnum, typeof(T));
            }

            if (!_objectDataTypeDictionary.ContainsKey(typeEnum))
            {
                _objectDataTypeDictionary.Add(typeEnum, typeof(U));
            }
        }

        /// <summary>
        /// Runs two separate lookups by SrcId. The collider center and size are copied only when
        /// the data is a CollidableObjectData. An edit source entry only decides whether ConfigData
        /// is set, and the config itself is fetched by ConfigId, not SrcId. Without an entry,
        /// ConfigData is left as it was.
        /// </summary>
        private void AddConfigData(CommonObjectData objectData)
        {
            var collidableObjectData = _collidableObjectConfig.GetColliderData(objectData.SrcId);
            if (collidableObjectData != null)
            {
                if (objectData is CollidableObjectData cod)
                {
                    cod.ColliderCenter = collidableObjectData.ColliderCenter;
                    cod.ColliderSize = collidableObjectData.ColliderSize;
                }
            }

            var editSource = _editSourceList.GetEditSourceItemData(objectData.SrcId);
            if (editSource != null)
            {
                objectData.ConfigData = GetConfigData(objectData.ConfigId);
            }
        }

        /// <summary>
        /// Called with ConfigId despite the parameter name. The result depends on the level mode at
        /// the moment of the call, so the same ConfigId can give different physics config in
        /// different modes.
        /// </summary>
        private ScriptableObject GetConfigData(int srcId)
        {
            return _physicConfig.GetConfigData(srcId, LevelManager.GetInstance().GetLevelMode());
        }
    }
}
