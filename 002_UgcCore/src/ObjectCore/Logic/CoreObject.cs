/*
 * Wraps one placed object as a container GameObject built at construction plus a content
 * GameObject loaded later by source id. Content loading starts the first time the object is
 * parented through SetParent, which puts it on stage. The loader callback then instantiates the
 * resource, parents it into the container and computes its grid cells. Position is kept in both
 * the container and the data. Locate, Lift and MultipleLift move the object between placement
 * states, each reported by an event that an owner such as ObjectHolder listens to.
 */
using System;
using System.Collections.Generic;
using UgcCore.GameApplicationCore;
using UgcCore.Interfaces;
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Layer;
using UnityEngine;

namespace UgcCore.ObjectCore.Logic
{
    public abstract class CoreObject
    {
        protected CoreObjectData _objectData;
        protected IResourceLoader _resourceLoader;
        protected GameApplication _gameApplication;

        protected Transform _container;
        protected GameObject _content;
        protected Transform _parent;

        public abstract int GetLayerIndex();

        public event Action ContentCreatedEvent;
        public event Action<CoreObject> DestroyedEvent;
        public event Action<CoreObject> AddToStageEvent;
        public event Action<CoreObject> LocatedEvent;
        public event Action<CoreObject> LiftEvent;
        public event Action<CoreObject> MultipleLiftEvent;
        public bool IsCreated { get; private set; }
        public bool IsLocated { get; protected set; }


        private bool _visible;

        /// <summary>
        /// Lets callers write if (!obj) as with Unity objects; the result is false only for a null
        /// reference.
        /// </summary>
        public static implicit operator bool(CoreObject coreObject)
        {
            return coreObject != null;
        }

        protected CoreObject(CoreObjectData objectData)
        {
            if (objectData == null)
            {
                throw new ArgumentNullException(nameof(objectData));
            }

            _objectData = objectData;
            _gameApplication = GameApplication.CurrentApplication;
            _resourceLoader = _gameApplication.GetGameResourcesLoader();
            _visible = true;
            // From here on the container exists, named by the data Id and placed at the data
            // position, but it has no content until the object is put on stage.
            CreateContainer();
        }

        private void CreateContainer()
        {
            var containerGo = new GameObject(GetContainerName());
            _container = containerGo.transform;
            InitContainer();
        }

        protected virtual string GetContainerName()
        {
            return _objectData.Id.ToString();
        }

        protected virtual void InitContainer()
        {
            SetPosition(_objectData.Position);
            _container.gameObject.SetActive(_visible);
        }

        private void Create()
        {
            // IsCreated is set once loading is requested, not when it finishes, so later SetParent
            // calls never start another load.
            if (IsCreated)
            {
                return;
            }

            LoadContent();
            IsCreated = true;
        }

        private void LoadContent()
        {
            LoadRealContent();
        }

        protected virtual void LoadRealContent(int srcId=-1)
        {
            // A value of -1 means the data's own SrcId. A subclass can pass another id to load a
            // different resource, which then replaces the current content in the callback.
            if (srcId == -1)
                srcId = _objectData.SrcId;
            _resourceLoader.LoadObjectSource(srcId, LoadRealContentComplete);
        }

        private void LoadRealContentComplete(ILoader loader)
        {
            // On a loader error the method returns quietly: any existing content is kept and
            // ContentCreatedEvent is not raised.
            if (!string.IsNullOrEmpty(loader.ErrorMessage))
            {
                return;
            }

            // Any previous content is destroyed before the new copy is instantiated, so the loaded
            // resource itself is never placed in the scene.
            RemoveContent();
            _content = UnityEngine.Object.Instantiate((GameObject)loader.GetLoadedResource());
            _content.name = GetContentName();
            AddContent(_content);

            ContentCreatedEvent?.Invoke();
        }

        private void UpdateContent(GameObject content)
        {
            // Order matters here. The content is parented and the container placed before
            // ContentUpdated lets subclasses read components, and grid cells are computed last,
            // once the transform is final.
            AddToContainer(content.transform);
            UpdateTransform();
            ContentUpdated();
            InitLocation();
            CheckState();
        }

        protected virtual void CheckState()
        {
        }


        private void AddToStage()
        {
            // Create only requests the load; the content is set up in the loader callback, not
            // here.
            Create();

            OnAddToStage();

            AddToStageEvent?.Invoke(this);
        }
        
        /// <summary>
        /// Records the parent, moves the container under it while keeping its local position, and
        /// then puts the object on stage.
        /// </summary>
        internal void SetParent(Transform parent)
        {
            _parent = parent;
            UpdateParent();
            AddToStage();
        }

        public virtual void SetParent(CoreObject parent)
        {
            SetParent(parent._container);
        }

        protected virtual void OnAddToStage()
        {
        }

        private void Fix(GameObject content)
        {
        }

        protected void AddToContainer(Transform content)
        {
            content.SetParent(_container.transform, false);
            RepositionZ(content);
        }

        protected virtual void RepositionZ(Transform content)
        {
            var contentLocalPosition = content.localPosition;
            var localPos = contentLocalPosition;
            localPos.z = contentLocalPosition.z;
            contentLocalPosition = localPos;
            content.localPosition = contentLocalPosition;
        }

        protected virtual void ContentUpdated()
        {
        }

        private void AddContent(GameObject content)
        {
            UpdateContent(content);
        }

        protected virtual void RemoveContent()
        {
            if (_content)
            {
                // DestroyImmediate removes the content at once rather than at frame end, so
                // content loaded right after never coexists with it.
                UnityEngine.Object.DestroyImmediate(_content);
            }
        }

        protected void UpdateTransform()
        {
            _container.localPosition = _objectData.Position;
        }

        protected virtual string GetContentName()
        {
            return "Body";
        }

        public virtual void Destroy()
        {
            RemoveView();

            // DestroyedEvent is raised after the view is gone and before all handlers are cleared,
            // so ObjectHolder still hears of it and no handler is called afterwards.
            DestroyedEvent?.Invoke(this);

            ContentCreatedEvent = null;
            DestroyedEvent = null;
            AddToStageEvent = null;
            LocatedEvent = null;
            LiftEvent = null;
            MultipleLiftEvent = null;
        }

        protected void RemoveView()
        {
            _parent = null;
            RemoveContent();

            if (_container)
            {
                UnityEngine.Object.Destroy(_container.gameObject);
            }
        }

        public void SetPosition(float x, float y)
        {
            // The current z is kept; for example, position (1,2,5) set to x 3 and y 4 becomes
            // (3,4,5).
            var position = GetPosition();
            position.x = x;
            position.y = y;

            SetPosition(position);
        }

        public virtual void SetPosition(Vector2 position)
        {
            SetPosition(position.x, position.y);
        }

        public virtual void SetPosition(Vector3 position)
        {
            // Container and data are kept in step, because origin, center and grid cells are all
            // computed from the data copy.
            _container.localPosition = position;
            _objectData.Position = position;
        }
     

        public Vector3 GetPosition()
        {
            return _container.localPosition;
        }

        public CoreObjectData GetData()
        {
            return _objectData;
        }

        public string GetDataString()
        {
            // OnBeforeSerialize lets subclasses fill their fields before JsonUtility writes the
            // object; the NonSerialized Id is left out.
            _objectData.OnBeforeSerialize();
            return JsonUtility.ToJson(_objectData);
        }

        private void UpdateParent()
        {
            if (!_parent)
                return;
            // worldPositionStays is false, so the container's local position, which is the data
            // position, becomes relative to the new parent.
            _container.SetParent(_parent, false);
        }

        public Vector3 GetEulerRotation()
        {
            return _container.localEulerAngles;
        }

        public Quaternion GetRotation()
        {
            return _container.rotation;
        }

        public void SetRotaion(Vector3 eulerAngles)
        {
            _container.rotation = Quaternion.Euler(eulerAngles);
        }

        /// <summary>
        /// 宽为X, 高为Y, 厚为Z
        /// </summary>
        public Vector3 GetSize()
        {
            return _objectData.Size;
        }

        public Vector3 GetHalfSize()
        {
            return _objectData.HalfSize;
        }

        public string GetName()
        {
            return _container.name;
        }

        public int GetSrcId()
        {
            return _objectData.SrcId;
        }

        public int GetId()
        {
            return _objectData.Id;
        }


        public void Locate()
        {
            // Placing clears both lift states, and cells are recomputed from the current data
            // position before OnLocated and LocatedEvent see them.
            IsLifted = false;
            IsMultipleLift = false;

            CalculateLocation();
            OnLocated();

            // ObjectHolder frees grid cells only for located objects, so this flag gates removal.
            IsLocated = true;
            LocatedEvent?.Invoke(this);
        }

        public virtual void CalculateLocation()
        {
            // LocationPoints must be filled first, because the relative-center offsets are built
            // from it.
            CalculateLocationList();
            CalculateLocationRelativeCenter();
        }
        
    

        public bool IsLifted { get; protected set; }

        public void Lift()
        {
            if (IsLifted)
                return;

            // LiftEvent fires before IsLifted is set, whereas MultipleLift sets its flag before
            // raising its event. Only Locate clears either flag.
            LiftEvent?.Invoke(this);

            IsLifted = true;
            OnLifted();
        }

        public bool IsMultipleLift { get; protected set; }
        public void MultipleLift()
        {
            if (IsMultipleLift)
                return;
            IsMultipleLift = true;
            MultipleLiftEvent?.Invoke(this);
            OnMultipleLift();
        }
        protected virtual void OnMultipleLift()
        {
        }
        
        protected virtual void OnLifted()
        {
        }

        protected virtual void InitLocation()
        {
            CalculateLocationList();
            // This fills offsets from the size alone. For example, size (2,1) gives half size
            // (1,0.5) and offsets (-1,-0.5) and (0,-0.5). The loops compare against the float
            // size, so a width of 1.5 still gives two columns.
            _objectData.LocationRelativeCenter.Clear();
            var orgPoint = (Vector2)GetHalfSize();
            for (var j = 0; j < GetSize().y; j++)
            {
                for (var i = 0; i < GetSize().x; i++)
                {
                    _objectData.LocationRelativeCenter.Add(new Vector2(i, j) - orgPoint);
                }
            }
        }


        protected void CalculateLocationRelativeCenter()
        {
            _objectData.LocationRelativeCenter.Clear();
            foreach (var location in _objectData.LocationPoints)
            {
                // The grid point gets z 0, the data center point is subtracted, and the Vector2
                // cast drops z.
                var p = (Vector3)location;
                _objectData.LocationRelativeCenter.Add((Vector2)(p - _objectData.GetCenterPoint()));
            }
        }

        /// <summary>
        /// 获取位置相对中心点的差值
        /// </summary>
        public List<Vector2> GetLocationRelativeCenter()
        {
            return _objectData.LocationRelativeCenter;
        }

        protected virtual void CalculateLocationList()
        {
            _objectData.LocationPoints.Clear();
            // Adding half a grid to the origin corner gives the first cell's center, which the
            // stage maps to a reference grid point.
            var location =
                (Vector2)(_objectData.GetLocationOrigin() + _gameApplication.GameApplicationConfig.StageConfigData
                    .HalfGridSize);
            var retOrg = _gameApplication.AppStage.GetRefGridPointByWorldPosition(location);
            // Rows are the outer loop and columns the inner one, so start cell (3,2) with size
            // (2,2) gives (3,2), (4,2), (3,3) and (4,3).
            for (var j = (int)retOrg.y; j < retOrg.y + GetSize().y; j++)
            {
                for (var i = (int)retOrg.x; i < retOrg.x + GetSize().x; i++)
                {
                    _objectData.LocationPoints.Add(new Vector2(i, j));
                }
            }
        }

        public Vector3 GetCenterOffset()
        {
            return _objectData.GetCenterOffset();
        }

        /// <summary>
        /// 获取中心点 世界坐标
        /// </summary>
        public Vector3 GetCenterPoint()
        {
            return _objectData.GetCenterPoint();
        }

        /// <summary>
        /// 获取物体原始Fix段位置 世界坐标
        /// </summary>
        public Vector3 GetLocationOrigin()
        {
            return _objectData.GetLocationOrigin();
        }

        protected virtual void OnLocated()
        {
        }

        public Rect GetViewRect()
        {
            // Origin and size are cast to Vector2, so the rect spans the footprint from the origin
            // corner and ignores z.
            var rect = new Rect
            {
                position = GetLocationOrigin(),
                size = GetSize()
            };
            return rect;
        }

        public List<Vector2> GetLocation()
        {
            return _objectData.LocationPoints;
        }
        
        public virtual T GetConfigData<T>()where T : ScriptableObject
        {
            return _objectData.ConfigData as T;
        }
        
        
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                _visible = value;
                // The container may already be destroyed, so SetVisible checks for it before
                // toggling it active.
                SetVisible();
            }
        }

        protected virtual void SetVisible()
        {
            if (_container)
            {
                _container.gameObject.SetActive(_visible);
            }
        }

        private bool _enabled;

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                // The base class only stores the flag; subclasses act on it in SetEnabled.
                SetEnabled();
            }
        }

        protected virtual void SetEnabled()
        {
        }
        

        public void RemoveParent()
        {
            _parent = null;
        }
    }
}
