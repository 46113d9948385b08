/*
 * Holds the editing stage: its logical size in grid cells, its object containers, its gizmos and
 * the rectangle the camera may show. The constructor subscribes to camera resizes and then runs
 * InitModule, InitContainer and InitGizmos in that order, because the later two read the
 * _stageConfig that the first sets. Grid helpers convert between world points and cell coordinates
 * using SideLength. Drag keeps the camera view inside _viewLockArea, and SetViewRightEdge ties
 * that area's right edge to the column count and tells the reference grid to resize.
 */
using System.Collections.Generic;
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore.Container;
using UgcCore.StageCore.Gizmos;
using UgcCore.StageCore.StageGizmos;
using UnityEngine;

namespace UgcCore.StageCore
{
    /// <summary>
    /// 舞台逻辑类
    /// </summary>
    public sealed class Stage : GameApplicationModule
    {
        /// <summary>
        /// 舞台逻辑尺寸
        /// </summary>
        public Vector2 Size { get; private set; }

        /// <summary>
        /// 舞台实例对象
        /// </summary>
        private Transform _stage;

        /// <summary>
        /// 舞台的静态配置
        /// </summary>
        private StageConfig _stageConfig;
        // ReSharper disable once InconsistentNaming
        
        /// <summary>
        /// 舞台容器
        /// </summary>
        private ObjectContainer _objectContainer = null;

        /// <summary>
        /// 视图锁定区域
        /// </summary>
        private Rect _viewLockArea = new Rect();

        /// <summary>
        /// 图形控件容器
        /// </summary>
        private Transform _gizmosContainer;

        /// <summary>
        /// 现有的舞台容器
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Type, StageContainerBase> _containerDictionary;

        /// <summary>
        /// 图形控件容器
        /// </summary>
        private readonly Dictionary<System.Type, StageGizmosBase> _gizmosDictionary = new Dictionary<System.Type, StageGizmosBase>();

        internal Stage(GameApplication application, StageConfig stageConfig, Transform stageTransform)
            : base(application, stageConfig)
        {
            this._stage = stageTransform;
            this._gameApplication.AppCamera.CameraResizeEvent += OnCameraResize;
            InitModule();
            InitContainer();
            InitGizmos();
        }

        /// <summary>
        /// 初始化模块
        /// </summary>
        protected override void InitModule()
        {
            // A destroyed transform also fails this check, so a fresh "Stage" object is made at
            // the scene root.
            if (!this._stage)
            {
                var stageObject = new GameObject("Stage");
                _stage = stageObject.transform;
            }

            // If _data is not a StageConfig, Size and the view area are left unset.
            _stageConfig = this._data as StageConfig;
            if (_stageConfig == null)
                return;
            Size = new Vector2(_stageConfig.DefaultColumnCount, _stageConfig.RowCount);
            // A config ViewArea with zero or negative width or height is ignored by ResetViewArea.
            this.ResetViewArea(_stageConfig.ViewArea);
        }

        #region 舞台容器相关

        /// <summary>
        /// 初始化容器
        /// </summary>
        private void InitContainer()
        {
            _containerDictionary = new Dictionary<System.Type, StageContainerBase>();
            //构建物件层级容器
            _objectContainer = AddContainer<ObjectContainer>();
            _objectContainer.CreateLayers(_stageConfig.LayerDatas);
        }

        /// <summary>
        /// 添加容器
        /// </summary>
        public T AddContainer<T>() where T : StageContainerBase, new()
        {
            var stageContainerType = typeof(T);
            //如果该类型已经存在则返回
            if (_containerDictionary.ContainsKey(stageContainerType))
                return null;

            // InnerGameApplication is set in the initializer, so it is already in place when Init
            // runs on the next line.
            var container = new T { InnerGameApplication = this._gameApplication };
            container.Init();
            container.SetParent(_stage);
            _containerDictionary.Add(stageContainerType, container);
            return container;
        }

        /// <summary>
        /// 获取容器
        /// </summary>
        public T GetContainer<T>() where T : StageContainerBase
        {
            var stageContainerType = typeof(T);
            // The lookup is by exact type, so asking for a base container type does not find a
            // derived one.
            if (_containerDictionary.ContainsKey(stageContainerType))
                return _containerDictionary[stageContainerType] as T;
            return null;
        }
        #endregion

        /// <summary>
        /// 获取舞台静态配置
        /// </summary>
        public StageConfig GetStageConfig()
        {
            return _stageConfig;
        }

        /// <summary>
        /// 获取当前舞台逻辑宽度
        /// </summary>
        public int GetEnlargeColumn()
        {
            // Size.x is clamped in SetColumnCount but taken straight from DefaultColumnCount in
            // InitModule, so it is capped again here.
            return Mathf.Min((int)Size.x, _stageConfig.MaxColumnCount);
        }

        #region 图形控件相关

        /// <summary>
        /// 初始化图形控件
        /// </summary>
        private void InitGizmos()
        {
            _gizmosContainer = new GameObject("Gizmos").transform;
            // Passing false keeps a zero local position under the stage, so the gizmos move with
            // it.
            _gizmosContainer.SetParent(_stage, false);
            //track
            AddGizmos(new StageGizmosTrack());
            //ref grid
            AddGizmos(new Gizmos.StageGizmosRefGrid(_gameApplication.GameApplicationConfig.RefGridConfigData));
            //music progress bar
            AddGizmos(new Gizmos.StageGizmosMusicProgressBar(_gameApplication.GameApplicationConfig.MusicPlayProgressBarConfig));
            AddGizmos(new StageGizmosPreLocate());
        }

        /// <summary>
        /// 暂停图形控件显示
        /// </summary>
        public void SuspendGizmosVisible()
        {
            // Deactivating the parent hides every gizmo without changing its own activeSelf, so
            // ResumeGizmosVisible brings back each gizmo's previous visibility.
            _gizmosContainer.gameObject.SetActive(false);
        }

        /// <summary>
        /// 恢复图形控件显示
        /// </summary>
        public void ResumeGizmosVisible()
        {
            _gizmosContainer.gameObject.SetActive(true);
        }
        #endregion

        #region 编辑区域

        /// <summary>
        /// 重置区域
        /// </summary>
        /// <param name="offsetX">区域偏移坐标</param>
        /// <param name="offsetY"></param>
        /// <param name="width">宽度</param>
        /// <param name="height">高度</param>
        public void ResetViewArea(float offsetX, float offsetY, float width, float height)
        {
            // The whole update is skipped, so x and y keep their old values too.
            if (width <= 0 || height <= 0)
                return;

            _viewLockArea.x = offsetX;
            _viewLockArea.y = offsetY;
            _viewLockArea.width = width;
            _viewLockArea.height = height;
        }

        /// <summary>
        /// 获取编辑器区域
        /// </summary>
        public Rect GetViewArea()
        {
            return _viewLockArea;
        }

        /// <summary>
        /// 重置区域
        /// </summary>
        public void ResetViewArea(Rect rect)
        {
            ResetViewArea(rect.x, rect.y, rect.width, rect.height);
        }
        #endregion

        /// <summary>
        /// 增长列数
        /// </summary>
        public void SetColumnCount(int column)
        {
            var size = Size;
            // Example with DefaultColumnCount 50 and MaxColumnCount 3000: 20 becomes 50 and 4000
            // becomes 3000.
            size.x = Mathf.Clamp(column, _stageConfig.DefaultColumnCount, _stageConfig.MaxColumnCount);
            Size = size;
            SetViewRightEdge();
        }

        public void EnlargeColumn(int value, bool isSetViewRange = true)
        {
            // value may be negative to shrink the stage; the sum is still clamped by
            // SetColumnCount.
            var column = (int)Size.x + value;
            SetColumnCount(column);
        }

        public void SetViewRightEdge()
        {
            // Keeps the area's right edge equal to the column count: with x at -2 and Size.x at
            // 60, width becomes 62 and xMax becomes 60. The event lets the reference grid
            // recompute its columns.
            _viewLockArea.width = Size.x - _viewLockArea.x;
            ViewRightEdgeChangedEvent?.Invoke();
        }

        public event System.Action ViewRightEdgeChangedEvent;

        /// <summary>
        /// 获取点位置的参考格坐标
        /// </summary>
        public Vector2 GetRefGridPointByWorldPosition(Vector3 point)
        {
            // The int cast rounds toward zero, so negative coordinates are moved down one cell.
            // Example with SideLength 1: x 2.7 gives 2, and x -0.3 gives 0 and then -1.
            var x = (int)(point.x / _stageConfig.SideLength);
            if (point.x < 0)
            {
                --x;
            }
            var y = (int)(point.y / _stageConfig.SideLength);
            if (point.y < 0)
            {
                --y;
            }
            return new Vector2(x,y);
        }

        public Vector3 GetRefGridPointAtScreenPoint(Vector2 screenPoint)
        {
            // The cell comes back as a Vector3 with z 0.
            var point = _gameApplication.AppCamera.GetPositionFromScreenPoint(screenPoint);
            return (Vector3)GetRefGridPointByWorldPosition(point);
        }

        public Vector3 GetGridPositionAtPosition(Vector3 objectPosition)
        {
            // Snaps a position to its cell's centre and keeps z: with SideLength 1 and
            // HalfGridSize (0.5, 0.5), (2.7, 1.2, 5) becomes (2.5, 1.5, 5).
            var point = GetRefGridPointByWorldPosition(objectPosition);
            var offset = GetStagePositionAtRefGridPoint(point);
            offset.z = objectPosition.z;
            return offset;
        }

        /// <summary>
        /// 获取参考格所对应的舞台位置
        /// </summary>
        /// <param name="tilePoint">参考格坐标</param>
        /// <param name="needOffset">是否需要中心点偏移</param>
        public Vector3 GetStagePositionAtRefGridPoint(Vector2 tilePoint, bool needOffset = true)
        {
            //中心点偏移
            var offset = needOffset ? _stageConfig.HalfGridSize : Vector3.zero;
            // The cell times the side length, plus half a cell when needOffset is true; with side
            // 1, cell (3, -1) gives (3.5, -0.5, 0).
            var pos = new Vector3(tilePoint.x * _stageConfig.SideLength, tilePoint.y * _stageConfig.SideLength) + offset;
            return pos;
        }

        public void AddObject(CoreObject coreObject)
        {
            _objectContainer.AddObject(coreObject);
        }

        public bool IsPointInRefGrid(Vector2 point)
        {
            if (point.x < 0) return false;
            // The limit is MaxColumnCount rather than the current Size.x, so cells past the
            // current columns still count as inside.
            if (point.x >= _stageConfig.MaxColumnCount) return false;
            if (point.y < 0) return false;
            if (point.y >= _stageConfig.RowCount) return false;
            return true;
        }

        public bool IsPointInStageEditArea(Vector2 point)
        {
            if (point.x < 0) return false;
            if (point.x >= _stageConfig.MaxColumnCount) return false;
            // Same as IsPointInRefGrid except that rows below GroundRow are excluded: with
            // GroundRow 2, y 1 is in the grid but not in the edit area.
            if (point.y < _stageConfig.GroundRow) return false;
            if (point.y >= _stageConfig.RowCount) return false;
            return true;
        }

        public int GetLayerCount()
        {
            return _objectContainer.GetLayerCount();
        }

        public Vector3 WorldPositionToStagePoint(Vector3 position)
        {
            // Only the stage's position is subtracted; its rotation and scale are not applied.
            return position - _stage.position;
        }

        public void AddGizmos(StageGizmosBase stageGizmos)
        {
            // Keyed by runtime type, so a second gizmo of the same class is dropped without any
            // effect.
            if (_gizmosDictionary.ContainsKey(stageGizmos.GetType()))
                return;
            _gizmosDictionary.Add(stageGizmos.GetType(), stageGizmos);
            stageGizmos.SetStage(this);
            GameObject gizmos = new GameObject(stageGizmos.GetGizmosName());
            stageGizmos.AddGizmosRenderer(gizmos);
            // Parenting happens after AddGizmosRenderer, so components added there run Awake while
            // the object is still at the scene root. Passing false then keeps a zero local
            // position under the container.
            gizmos.transform.SetParent(_gizmosContainer, false);
        }

        public T GetGizmos<T>() where T:StageGizmosBase
        {
            // A type that was never added gives null.
            _gizmosDictionary.TryGetValue(typeof(T), out var obj);
            return obj as T;
        }

        
        /// <summary>
        /// 摄像机缩放事件
        /// </summary>
        /// <param name="size"></param>
        private void OnCameraResize(float size)
        {
            //丢一个0 触发一下限制
            this.Drag(Vector3.zero);
            // After Drag has re-clamped the camera for the new view size, the grid recomputes its
            // columns for the new view width. The ref grid is registered in InitGizmos, so the
            // lookup finds it.
            this.GetGizmos<StageGizmosRefGrid>().UpdateGrid();
        }
        
        private void MoveCamera(Vector2 vector2)
        {
            this._gameApplication.AppCamera.MoveTo(vector2);
        }
        
        /// <summary>
        /// 页面拖拽接口
        /// </summary>
        /// <param name="delta"></param>
        public void Drag(Vector3 delta)
        {
            // Each axis is handled on its own, in three cases. If the area is no wider than the
            // view, the camera is centred on the area and the drag on that axis is dropped. If the
            // drag would push the view's left edge past the area's left edge, the camera is placed
            // so both edges line up, and the mirror case holds the right edge at xMax. Otherwise
            // the delta passes through to Move.
            var viewPos = this._gameApplication.AppCamera.GetPosition();
            if(_viewLockArea.width <= this._gameApplication.AppCamera.GetViewBounds().width){
                viewPos.x = _viewLockArea.x + _viewLockArea.width * 0.5f;
                this.MoveCamera(viewPos);
                delta.x = 0;
            }
            else if(delta.x <= 0 && _viewLockArea.x > delta.x + this._gameApplication.AppCamera.GetViewBounds().x ){
                viewPos.x = _viewLockArea.x + this._gameApplication.AppCamera.GetViewBounds().width * 0.5f;
                this.MoveCamera(viewPos);
                delta.x = 0;
            }
            else if(delta.x >= 0 && _viewLockArea.xMax <= delta.x + this._gameApplication.AppCamera.GetViewBounds().xMax ){
                viewPos.x = _viewLockArea.xMax - this._gameApplication.AppCamera.GetViewBounds().width * 0.5f;
                this.MoveCamera(viewPos);
                delta.x = 0;
            }

            // viewPos still carries any x correction made above, so a y correction keeps it too.
            if(_viewLockArea.height <= this._gameApplication.AppCamera.GetViewBounds().height){
                viewPos.y = _viewLockArea.y + _viewLockArea.height * 0.5f;
                this.MoveCamera(viewPos);
                delta.y = 0;
            }
            else if(delta.y <= 0 && _viewLockArea.y > delta.y + this._gameApplication.AppCamera.GetViewBounds().y ){
                viewPos.y = _viewLockArea.y + this._gameApplication.AppCamera.GetViewBounds().height * 0.5f;
                this.MoveCamera(viewPos);
                delta.y = 0;
            }
            else if(delta.y >= 0 && _viewLockArea.yMax <= delta.y + this._gameApplication.AppCamera.GetViewBounds().yMax ){
                viewPos.y = _viewLockArea.yMax - this._gameApplication.AppCamera.GetViewBounds().height * 0.5f;
                this.MoveCamera(viewPos);
                delta.y = 0;
            }
            // z is zeroed so a drag never changes the camera's depth.
            delta.z = 0;

            this.GetGizmos<StageGizmosRefGrid>().UpdateGrid();
            this._gameApplication.AppCamera.Move(delta);
        }
    }
}
