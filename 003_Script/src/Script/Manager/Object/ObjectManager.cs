/*
 * Singleton registry of the objects placed in a level. It creates objects through an ObjectFactory
 * and then indexes each one by id, by ObjectType, by source id and by the interfaces it
 * implements. Those indexes drive lookups, the restore and revive passes, and synchronous or
 * frame-spread destruction. Configuration and the factory are set up in OnGameLoaded, which must
 * run before any create call. The object categories are started in OnGameApplicationInited. Create
 * and remove events let other systems follow changes to the registry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Config;
using Script.Interfaces;
using Script.Config.ConfigData;
using Script.Manager.Config.ConfigData;
using Script.Manager.Object.ObjectData;
using UnityEngine;
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Logic;
using UgcCore.ResourcesCore;
using Object = UnityEngine.Object;

namespace Script.Manager.Object
{
    public class ObjectManager : ManagerBase
    {
        private ObjectFactory _objectFactory;
        private ObjectTypeConfigData _objectTypeConfig;
        private ResourcesConfigData _sourceListData;
        private EditSourceListData _editSourceList;
        private LevelConfigData _levelConfigData;
        private DataConfigManager _dataConfigManager;
        private Player _mainPlayer;
        private EditStartPoint _editStartPoint;
        
        /// <summary>
        /// Main registry keyed by object id, holding every registered object. It is not readonly
        /// because SetEditObjects can replace it.
        /// </summary>
        private Dictionary<int,EditObject> _editObject = new Dictionary<int,EditObject>();
        
        /// <summary>
        /// Objects grouped by the ObjectType from the edit source config. The inner dictionaries
        /// are created on first use and handed out live by GetObjectListByType.
        /// </summary>
        private readonly Dictionary<ObjectType, Dictionary<int,EditObject>> _objectTypeDictionary = new Dictionary<ObjectType, Dictionary<int,EditObject>>();
        
        /// <summary>
        /// Every registered object per source id, used by GetCurrentObjectCountById to count
        /// placements of one source.
        /// </summary>
        private readonly Dictionary<int, List<EditObject>> _srcIdDictionary = new Dictionary<int, List<EditObject>>();
        
        /// <summary>
        /// Objects that can return to their edit or play state, walked by Restore.
        /// </summary>
        private readonly List<IRestorable> _restorableObjects = new List<IRestorable>();

        /// <summary>
        /// Filled only while the game is in the Edit state, both on add and on remove.
        /// </summary>
        private readonly List<IPanelEditableObject> _panelEditableObjects = new List<IPanelEditableObject>();
        private readonly List<ICustomSkinBlock> _customSkinObjects = new List<ICustomSkinBlock>();
        /// <summary>
        /// Objects that Revive may reset, depending on the frame they were triggered at.
        /// </summary>
        private readonly List<IReviveRestore> _reviveRestores = new List<IReviveRestore>();
        private readonly List<IHorizontalTrigger> _horizontalTriggers = new List<IHorizontalTrigger>();

        /// <summary>
        /// True while DestroyEditObjectAsync is running, including its coroutine batches. It is
        /// reset only when everything has been removed.
        /// </summary>
        public bool IsAsyncDeleting = false;
        
        public event Action<EditObject> CreateObjectEvent;
        public event Action<EditObject> ObjectRemovedEvent;
        public event Action PlayerCreatedEvent;
        private static readonly ObjectManager _instance = new ObjectManager();
        private ObjectManager()
        {
            
        }
        public static ObjectManager GetInstance()
        {
            return _instance;
        }

        protected override void OnGameLoaded()
        {
            base.OnGameLoaded();
            _dataConfigManager = GetManager<DataConfigManager>();
            _sourceListData = _dataConfigManager.GetConfigData<ResourcesConfigData>("resource_list_data");
            _editSourceList = _dataConfigManager.GetConfigData<EditSourceListData>("edit_source_list_data");
            _levelConfigData = _dataConfigManager.GetConfigData<LevelConfigData>("level_data");
            _objectFactory = new ObjectFactory();
            _objectFactory.Init();
        }

        protected override void OnGameApplicationInited()
        {
            base.OnGameApplicationInited();
            InitBlockCategory();
        }

        /// <summary>
        /// Each category subscribes to manager events in its constructor, so the instances are not
        /// stored here.
        /// </summary>
        private void InitBlockCategory()
        {
            //需要监听场景中block是否踩击等
            new ObjectCategory.ContinuousBlockCategory();
            new ObjectCategory.PanelEditableBlockCategory();
            new ObjectCategory.BackgroundBlockCategory();

            new ObjectCategory.HorizontalTriggerCategory();
        }

        public ObjectResourceItemData GetObjectData(int srcId)
        {
            return _sourceListData.GetObjectResourceItemDatas()[srcId];
        }

        /// <summary>
        /// Created lazily from the factory. PlayerCreatedEvent fires only on the call that actually
        /// creates the player.
        /// </summary>
        public Player GetPlayer()
        {
            if (_mainPlayer)
            {
                return _mainPlayer;
            }

            _mainPlayer = _objectFactory.GetPlayer();

            PlayerCreatedEvent?.Invoke();
            return _mainPlayer;
        }

        public EditStartPoint GetEditStartPoint()
        {
            if (_editStartPoint)
            {
                return _editStartPoint;
            }

            // The start point is built straight through the ObjectHolder with the fixed id -100,
            // so it never enters the registry or its indexes.
            var editObjData = new EditObjectData()
            {
                Id = -100,
                SrcId = _levelConfigData.DefaultStartPointSrcId
            };
            _editStartPoint = _gameApplication.ObjectHolder.CreateObject<EditStartPoint>(editObjData);
            return _editStartPoint;
        }

        #region 构建Object
        
        /// <summary>
        /// Each CreateObject overload returns null when the source id has no edit config or the
        /// factory returns null. Otherwise it registers the object through AddEditObject.
        /// </summary>
        public CoreObject CreateObject(int srcId, string dataString)
        {
            var config = _editSourceList.GetEditSourceItemData(srcId);
            if (config == null)
            {
                return null;
            }

            var type = config.Type;
            CoreObject coreObject = _objectFactory.CreateObject(type, dataString);
            return AddEditObject(type, coreObject);
        }

        public EditObject CreateObject(int srcId, EditObjectData data)
        {
            var config = _editSourceList.GetEditSourceItemData(srcId);
            if (config == null)
            {
                return null;
            }

            var type = config.Type;
            CoreObject coreObject = _objectFactory.CreateObject(type, data);
            return AddEditObject(type, coreObject) as EditObject;
        }

        public EditObject CreateObject(int srcId, Vector3 position)
        {
            if (_editSourceList.GetEditSourceItemData(srcId) == null)
            {
                return null;
            }

            var type = _editSourceList.GetEditSourceItemData(srcId).Type;
            var coreObject = _objectFactory.CreateObject(type, srcId, position);
            return AddEditObject(type, coreObject) as EditObject;
        }


        /// <summary>
        /// Builds an object from data without registering it. No index is updated and
        /// CreateObjectEvent is not raised, so RemoveObject will not find it in the registry.
        /// </summary>
        public EditObject GetObject(int srcId, string objectData, bool isBinding = false)
        {
            var config = _editSourceList.GetEditSourceItemData(srcId);
            if (config == null)
            {
                return null;
            }

            var type = config.Type;
            return _objectFactory.CreateObject(type, objectData, isBinding) as EditObject;
        }

        /// <summary>
        /// Adding to _editObject throws if an object with the same id is already registered, before
        /// any other index is touched. CreateObjectEvent is raised only after every index is
        /// updated, so listeners see a complete registry.
        /// </summary>
        private CoreObject AddEditObject(ObjectType type, CoreObject coreObject)
        {
            if (coreObject == null)
            {
                return null;
            }

            EditObject editObject = coreObject as EditObject;
            _editObject.Add(coreObject.GetId(), editObject);

            if (!_objectTypeDictionary.TryGetValue(type, out var objDicList))
            {
                objDicList = new Dictionary<int, EditObject>();
                _objectTypeDictionary.Add(type, objDicList);
            }

            if (!_srcIdDictionary.TryGetValue(coreObject.GetSrcId(), out var objSrcList))
            {
                objSrcList = new List<EditObject>();
                _srcIdDictionary.Add(coreObject.GetSrcId(), objSrcList);
            }

            objSrcList.Add(editObject);
            
            // Guards the per-type dictionary against adding the same instance twice.
            if (!objDicList.ContainsValue(editObject))
            {
                objDicList.Add(coreObject.GetId(), editObject);
            }
            
            if (editObject is IRestorable restorable)
            {
                _restorableObjects.Add(restorable);
            }
            if (editObject is ICustomSkinBlock customSkinBlock)
            {
                _customSkinObjects.Add(customSkinBlock);
            }
            if (editObject is IReviveRestore reviveRestore)
            {
                _reviveRestores.Add(reviveRestore);
            }
            if (editObject is IHorizontalTrigger horizontalTrigger)
            {
                _horizontalTriggers.Add(horizontalTrigger);
            }

            // Panel-editable objects are tracked only when created in the Edit state.
            if (_gameManager.GetCurrentState() == Game.State.GameStateDefine.Edit)
            {
                if (editObject is IPanelEditableObject panelEditableObject)
                {
                    _panelEditableObjects.Add(panelEditableObject);
                }
            }

            
            CreateObjectEvent?.Invoke(editObject);
            
            return coreObject;
        }

        #endregion

        #region 删除Object

        /// <summary>
        /// Returns early for an object that tests false or whose source id has no config. The
        /// removed event fires before the ObjectHolder removal, so listeners still receive the live
        /// object. The id entry is dropped last.
        /// </summary>
        public void RemoveObject(CoreObject coreObject)
        {
            if (!coreObject)
            {
                return;
            }

            var config = _editSourceList.GetEditSourceItemData(coreObject.GetSrcId());
            if (config == null)
            {
                return;
            }

            var type = config.Type;

            if (_objectTypeDictionary.TryGetValue(type, out var objDicList))
            {
                objDicList.Remove(coreObject.GetId());
            }

            if (_srcIdDictionary.TryGetValue(coreObject.GetSrcId(), out var objSrcList))
            {
                objSrcList.Remove(coreObject as EditObject);
            }

            if (coreObject is IRestorable restorable)
            {
                _restorableObjects.Remove(restorable);
            }
            if (coreObject is ICustomSkinBlock customSkinBlock)
            {
                _customSkinObjects.Remove(customSkinBlock);
            }
            if (coreObject is IReviveRestore reviveRestore)
            {
                _reviveRestores.Remove(reviveRestore);
            }
            if (coreObject is IHorizontalTrigger horizontalTrigger)
            {
                _horizontalTriggers.Remove(horizontalTrigger);
            }
            
            // This list is cleaned only in the Edit state, the same state it is filled in.
            if (_gameManager.GetCurrentState() == Game.State.GameStateDefine.Edit)
            {
                if (coreObject is IPanelEditableObject panelEditableObject)
                {
                    if (_panelEditableObjects.Contains(panelEditableObject))
                    {
                        _panelEditableObjects.Remove(panelEditableObject);
                    }
                }
            }
            
            ObjectRemovedEvent?.Invoke(coreObject as EditObject);
            
            _gameApplication.ObjectHolder.RemoveObject(coreObject);
            _editObject.Remove(coreObject.GetId());
        }

        /// <summary>
        /// Returns the live internal dictionary, or null if no object of this type was ever added.
        /// </summary>
        public Dictionary<int,EditObject> GetObjectListByType(ObjectType type)
        {
            _objectTypeDictionary.TryGetValue(type, out Dictionary<int,EditObject> objectDicList);
            return objectDicList;
        }

        /// <summary>
        /// Builds a new dictionary, filtered by the runtime type of each registered object.
        /// </summary>
        public Dictionary<int,EditObject> GetObjectList<T>() where T : EditObject
        {
            Dictionary<int,EditObject> objList = new Dictionary<int, EditObject>();
            foreach (var editObject in _editObject)
            {
                if (editObject.Value is T)
                {
                    objList.Add(editObject.Key,editObject.Value);
                }
            }
            return objList;
        }

        /// <summary>
        /// Removes every object through the ObjectHolder without raising ObjectRemovedEvent, then
        /// clears all indexes. It then forces a collection and unloads unused assets.
        /// </summary>
        public void DestroyEditObject()
        {
            // Copying the entries first means the removal loop does not enumerate _editObject
            // itself.
            Dictionary<int,CoreObject> objectsToRemove = new Dictionary<int, CoreObject>();
            foreach (var editObject in _editObject)
            {
                objectsToRemove.Add(editObject.Key, editObject.Value);
            }

            foreach (CoreObject coreObject in objectsToRemove.Values)
            {
                _gameApplication.ObjectHolder.RemoveObject(coreObject);
            }
            
            ClearObjectDictionary();
            
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }

        public event Action AsyncDestroyObjectComplete;
        /// <summary>
        /// When the registry fits in one batch, it destroys everything synchronously and raises
        /// AsyncDestroyObjectComplete before returning. Otherwise it hands the work to a coroutine.
        /// </summary>
        public void DestroyEditObjectAsync(int countPerFrame = 40)
        {
            IsAsyncDeleting = true;
            if (_editObject.Count <= countPerFrame)
            {
                DestroyEditObject();
                IsAsyncDeleting = false;
                GC.Collect();
                Resources.UnloadUnusedAssets();
                AsyncDestroyObjectComplete?.Invoke();
                return;
            }

            _gameApplication.GetCoroutineExecutor().StartCoroutine(CoroutineDestroy(countPerFrame));
        }

        /// <summary>
        /// Removes up to countPerFrame objects, then starts a fresh coroutine at the end of the
        /// frame for the rest. The indexes and interface lists stay filled until the final pass.
        /// Example with 100 objects and 40 per frame: 40 are removed leaving 60, then 40 leaving
        /// 20, then a call with 20 empties it, and the next end of frame clears and completes.
        /// </summary>
        private IEnumerator CoroutineDestroy(int countPerFrame)
        {
            List<EditObject> objectsToRemove = new List<EditObject>();
            int removeCount = 0;
            // The batch is gathered before anything is removed, because _editObject cannot be
            // changed while it is being enumerated.
            foreach (var editObject in _editObject)
            {
                removeCount++;
                objectsToRemove.Add(editObject.Value);
                if (removeCount >= countPerFrame)
                {
                    break;
                }
            }

            foreach (var coreObject in objectsToRemove)
            {
                _editObject.Remove(coreObject.GetId());
                _gameApplication.ObjectHolder.RemoveObject(coreObject);
            }

            if (_editObject.Count > countPerFrame)
            {
                yield return new WaitForEndOfFrame();
                _gameApplication.GetCoroutineExecutor().StartCoroutine(CoroutineDestroy(countPerFrame));
            }
            else if (_editObject.Count > 0)
            {
                yield return new WaitForEndOfFrame();
                _gameApplication.GetCoroutineExecutor().StartCoroutine(CoroutineDestroy(_editObject.Count));
            }
            else if (_editObject.Count == 0)
            {
                yield return new WaitForEndOfFrame();
                ClearObjectDictionary();
                IsAsyncDeleting = false;

                GC.Collect();
                Resources.UnloadUnusedAssets();
                AsyncDestroyObjectComplete?.Invoke();
            }
        }

        private void ClearObjectDictionary()
        {
            _srcIdDictionary.Clear();
            _objectTypeDictionary.Clear();
            _editObject.Clear();
            _restorableObjects.Clear();
            _panelEditableObjects.Clear();
            _customSkinObjects.Clear();
            _reviveRestores.Clear();
            _horizontalTriggers.Clear();
        }
        #endregion

        /// <summary>
        /// Returns the live value collection, which changes as objects are added or removed.
        /// </summary>
        public IEnumerable<EditObject> GetEditObjects()
        {
            return _editObject.Values;
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public List<IHorizontalTrigger> GetHorizontalTriggers()
        {
            return _horizontalTriggers;
        }

        public int GetEditObjectCount()
        {
            return _editObject.Count;
        }

        /// <summary>
        /// Needs the player to exist already, since _mainPlayer is used without a null check. Other
        /// game states do nothing.
        /// </summary>
        public void Restore()
        {
            if (GameManager.GetInstance().GetCurrentState() == Game.State.GameStateDefine.EditPlay)
            {
                _mainPlayer.RestoreToEdit();
                foreach (var restorableObject in _restorableObjects)
                {
                    restorableObject.RestoreToEdit();
                }
            }
            else if (GameManager.GetInstance().GetCurrentState() == Game.State.GameStateDefine.GamePlay)
            {
                
                _mainPlayer.RestoreToPlay();
                foreach (var restorableObject in _restorableObjects)
                {
                    restorableObject.RestoreToPlay();
                }
            }
        }

        /// <summary>
        /// Only objects triggered at or after minFrameCount are reset. Example: with minFrameCount
        /// 300, an object triggered at frame 320 is restored and one triggered at 250 keeps its
        /// state.
        /// </summary>
        public void Revive(int minFrameCount)
        {
            _mainPlayer.Revive();
            foreach (var reviveRestore in _reviveRestores)
            {
                if (reviveRestore.GetTriggeredFrame()>= minFrameCount)
                {
                    reviveRestore.RestoreToPlay();        
                }
            }
        }

        /// <summary>
        /// An unknown source id counts as 0.
        /// </summary>
        public  int GetCurrentObjectCountById(int sourceId)
        {
            if (!_srcIdDictionary.TryGetValue(sourceId, out var list))
            {
                return 0;
            }
            return list.Count;
        }

        public T CreateObjectData<T>(ObjectType  objectType,string dataString) where T : EditObjectData
        {
            return _objectFactory.GetObjectData<T>(objectType, dataString);
        }

        /// <summary>
        /// Only the main id registry is replaced. The per-type, source-id and interface indexes
        /// keep their current contents.
        /// </summary>
        public void SetEditObjects(Dictionary<int,EditObject> resultBlocks)
        {
            _editObject = resultBlocks;
        }
    }
}
