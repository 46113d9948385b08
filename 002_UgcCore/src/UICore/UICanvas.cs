/*
 * Runs a uGUI screen-space overlay canvas. It uses the Canvas and EventSystem it is given, or
 * creates them, then applies scaling from the config and builds the layers in index order. UI
 * prefabs are requested by source id through the resource loader inside a coroutine. When a load
 * completes, the instance goes into the layer its UIMonoBehaviour names, is registered under its
 * id, is initialized with the shared UIEventCenter, and is announced by a UIAddedEvent. Lookups,
 * visibility toggles and hover raycasts then work on that registered set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UgcCore.EventCore.EventImplements;
using UgcCore.GameApplicationCore;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UgcCore.Interfaces;

namespace UgcCore.UICore
{
    public sealed class UICanvas : GameApplicationModule
    {
        private Canvas _canvas;
        private UICanvasConfig _uiCanvasConfig;
        private CanvasScaler _canvasScaler;
        private GraphicRaycaster _graphicRaycaster;
        private EventSystem _eventSystem;
        private StandaloneInputModule _standaloneInputModule;
        private IResourceLoader _gameResources;

        /// <summary>
        ///     解析到的有效ui列表
        /// </summary>
        private readonly Dictionary<int, UIMonoBehaviour> _uiList = new Dictionary<int, UIMonoBehaviour>();

        /// <summary>
        /// Layers keyed by UILayerData.Index. InitLayers fills this once, and AddElement looks up
        /// each element's layer index here.
        /// </summary>
        private Dictionary<int, UILayer> _layers;
        private UIEventCenter _uiEventCenter;
        /// <summary>
        /// Cached RectTransform of the canvas, used as the default target for ScreenPointToUIPoint.
        /// It is set in the constructor, or in InitModule when the canvas is created there.
        /// </summary>
        private RectTransform _canvasRect;

        public UICanvas(GameApplication application, UICanvasConfig data, Canvas canvas = null, EventSystem eventSystem = null) : base(application, data)
        {
            this._canvas = canvas;
            if (_canvas) _canvasRect = _canvas.GetComponent<RectTransform>();
            this._eventSystem = eventSystem;
            this._gameResources = application.GetGameResourcesLoader();
            _uiCanvasConfig = _data as UICanvasConfig;
            _uiEventCenter = new UIEventCenter();

            // Order matters: InitModule makes sure a canvas and scaler exist before
            // InitModuleProperties configures them, and the layers are built last from the same
            // config.
            this.InitModule();
            InitModuleProperties();
            InitLayers();
        }

        protected override void InitModule()
        {
            //canvas 添加拿到组件
            if (_canvas)
            {
                _canvasScaler = _canvas.GetComponent<CanvasScaler>();
                _graphicRaycaster = _canvas.GetComponent<GraphicRaycaster>();
            }
            else
            {
                // With no canvas supplied, a new GameObject gets a Canvas, CanvasScaler and
                // GraphicRaycaster, and the Canvas brings its RectTransform with it.
                var go = new GameObject("GameCanvas");
                this._canvas = go.AddComponent<Canvas>();
                _canvasRect = _canvas.GetComponent<RectTransform>();
                this._canvasScaler = go.AddComponent<CanvasScaler>();
                this._graphicRaycaster = go.AddComponent<GraphicRaycaster>();
            }

            //eventsystem 没有添加
            if (_eventSystem)
            {
                // For a supplied EventSystem the input module is only looked up, so it stays null
                // if none is attached.
                this._standaloneInputModule = _eventSystem.GetComponent<StandaloneInputModule>();
            }
            else
            {
                var go = new GameObject("GameEventSystem");
                this._eventSystem = go.AddComponent<EventSystem>();
                // Navigation events are turned off only on the EventSystem created here; a
                // supplied one keeps its own settings.
                _eventSystem.sendNavigationEvents = false;
                this._standaloneInputModule = go.AddComponent<StandaloneInputModule>();
            }
        }

        public void AddUIList(List<int> uiList)
        {
            foreach (var srcId in uiList)
            {
                AddUI(srcId);
            }
        }

        /// <summary>
        ///     此处添加的UI 在下一帧才有效
        /// </summary>
        public void AddUI(int srcId)
        {
            _gameApplication.GetCoroutineExecutor().StartCoroutine(this.AddUiAsync(srcId));
        }

        /// <summary>
        /// Skips ids that are already registered. Otherwise it starts the load and passes srcId as
        /// the loader parameter, so LoadUIComplete can tell which id finished.
        /// </summary>
        private IEnumerator AddUiAsync(int srcId)
        {
            // If the id is already present nothing is loaded again.
            if (GetUiElement(srcId))
            {
                yield break;
            }

            //加载资源
            _gameResources.LoadUISource(srcId, LoadUIComplete, srcId);
            yield return new WaitForEndOfFrame();
        }

        // ui 添加完成 
        private void LoadUIComplete(ILoader loader)
        {
            //resource is an gameObject that contains an uiMonoBehaviour
            GameObject go = null;
            try
            {
                // Each completed load creates a new instance of the loaded prefab.
                go = UnityEngine.Object.Instantiate((loader.GetLoadedResource() as GameObject));
            }
            catch (Exception)
            {
                throw;
            }

            var ui = go.GetComponent<UIMonoBehaviour>();
            // Reads back the srcId that AddUiAsync handed to LoadUISource as the first loader
            // parameter.
            var targSrcId = (int) loader.LoaderParams[0];
            if (ui)
            {
                // The added event is still dispatched when AddElement finds no layer for the
                // element and leaves it unregistered. Instances without a UIMonoBehaviour stay in
                // the scene and are not registered.
                AddElement(targSrcId, ui);
                _uiEventCenter.DispatchEvent(new UIAddedEvent(targSrcId, ui));
            }
        }

        private void InitModuleProperties()
        {
            _canvas.renderMode = RenderMode.ScreenSpaceOverlay;

            _canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // A match of 1 scales by height only against the reference resolution; GetUiScaleRatio
            // gives the resulting factor.
            _canvasScaler.matchWidthOrHeight = 1;
            // A config width of zero leaves the scaler's current reference resolution untouched.
            if (_uiCanvasConfig.CanvasSize.x.Equals(0))
            {
                //设置为默认画布宽高
            }
            else
                _canvasScaler.referenceResolution = _uiCanvasConfig.CanvasSize;
        }

        /// <summary>
        ///     返回option 配置的画布
        /// </summary>
        public Canvas GetCanvas()
        {
            return _canvas;
        }

        /// <summary>
        /// 屏幕坐标转ui坐标
        /// </summary>
        public bool ScreenPointToUIPoint(Vector2 point, out Vector2 uiPoint, RectTransform rect = null)
        {
            // The null camera passed below suits the ScreenSpaceOverlay mode set in
            // InitModuleProperties.
            if (rect == null) rect = _canvasRect;
            // 其中第一个参数就是得到的ui节点的RectTransform
            // 第四个参数即表示转换得到的ui坐标
            return RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, point, null, out uiPoint);
        }

        /// <summary>
        ///     通过srcId 在已经添加的UI中查找UI
        /// </summary>
        public UIMonoBehaviour GetUiElement(int srcId)
        {
            // Returns null when the id has not been registered.
            _uiList.TryGetValue(srcId, out UIMonoBehaviour ret);

            return ret;
        }

        public T GetUiElement<T>(int srcId)
            where T : UIMonoBehaviour
        {

            // Also returns null when the registered element is not a T.
            return GetUiElement(srcId) as T;
        }

        internal EventSystem GetEventSystem()
        {
            return this._eventSystem;
        }

        internal GraphicRaycaster GetGraphicRaycaster()
        {
            return this._graphicRaycaster;
        }

        internal CanvasScaler GetCanvasScaler()
        {
            return _canvasScaler;
        }

        /// <summary>
        /// 获取鼠标悬浮Ui
        /// </summary>
        public List<RaycastResult> GetHoverUiList(PointerEventData point)
        {
           // Builds a new list on each call, with hits in the order the raycaster reports them.
           List<RaycastResult> raycastResults = new List<RaycastResult>();

           _graphicRaycaster.Raycast(point, raycastResults);
           return raycastResults;
        }
        /// <summary>
        /// 获取鼠标悬浮的UI
        /// </summary>
        public List<T> GetHoverUiList<T>(PointerEventData point) where T: MonoBehaviour
        {
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            List<T> uiList = new List<T>();

            _graphicRaycaster.Raycast(point, raycastResults);
            foreach (RaycastResult r in raycastResults)
            {
                // GetComponentInParent checks the hit object and its ancestors. Several hits under
                // one UI root therefore add that root more than once.
                T t = r.gameObject.GetComponentInParent<T>();
                if(t != null)
                {
                    uiList.Add(t);
                }
            }
            return uiList;
        }
        /// <summary>
        /// 获取鼠标悬浮的UI
        /// </summary>
        public T GetHoverUi<T>(PointerEventData point) where T : MonoBehaviour
        {
            // Returns the first hit that has a T on itself or an ancestor, or null when none does.
            List<RaycastResult> raycastResults = GetHoverUiList(point);

            foreach (RaycastResult r in raycastResults)
            {
                T t = r.gameObject.GetComponentInParent<T>();
                if (t != null)
                {
                    return t;
                }
            }
            return default(T);
        }

        /// <summary>
        /// 按配置初始化Ui层
        /// </summary>
        private void InitLayers()
        {
            _layers = new Dictionary<int, UILayer>();
            if(_uiCanvasConfig.UILayerDataList == null)
            {
                return;
            }
            // 优先添加
            _uiCanvasConfig.UILayerDataList.Sort((a, b) => a.Index.CompareTo(b.Index));
            foreach (UILayerData layerData in _uiCanvasConfig.UILayerDataList)
            {
                // A repeated index ends the whole loop, so neither it nor any later entry is
                // added.
                if (_layers.ContainsKey(layerData.Index)) // 排除重复 
                {
                    return;
                }
                // Each layer receives this canvas as its owner.
                _layers.Add(layerData.Index, new UILayer(this, layerData));
            }
        }

        /// <summary>
        /// 指定添加ui到集lay
        /// </summary>
        private void AddElement(int srcId, UIMonoBehaviour element)
        {
            if (!element)
            {
                return;
            }
            // An element whose layer index has no configured layer is not attached, initialized or
            // registered.
            if(_layers.TryGetValue(element.GetLayerIndex(), out UILayer layer))
            {
                layer.AddElement(element);
                element.Init(GetUiEventCenter());
                _uiList.Add(srcId, element);
            }
        }


        /// <summary>
        /// Ids that are not registered are ignored; visibility is set through each element's
        /// Visible property.
        /// </summary>
        public void SetUIVisible(bool visibie, params int[] uiIdList)
        {
            foreach(var uiId in uiIdList)
            {
                if(_uiList.TryGetValue(uiId, out UIMonoBehaviour ui))
                {
                    ui.Visible = visibie;
                }
            }
        }

        public ICollection<UIMonoBehaviour> GetUiList()
        {
            // Returns the dictionary's live value view, not a copy, so it reflects later
            // additions.
            return _uiList.Values;
        }

        public UILayer GetLayer(int layerIndex)
        {
            _layers.TryGetValue(layerIndex, out UILayer ret);
            return ret;
        }

        /// <summary>
        /// 返回该画布渲染ui绝对画布ui的比例
        /// </summary>
        public float GetUiScaleRatio()
        {
            // Blends the width and height ratios by matchWidthOrHeight, and with match 1 only
            // height counts. Example: a 1080 px screen height against a 720 reference height gives
            // 1080 / 720 = 1.5. The reference size is float, so the division is floating point.
            return (Screen.width / _canvasScaler.referenceResolution.x * (1 - _canvasScaler.matchWidthOrHeight))
                     + (Screen.height / _canvasScaler.referenceResolution.y * _canvasScaler.matchWidthOrHeight);
        }
        
        public UIEventCenter GetUiEventCenter()
        {
            return _uiEventCenter;
        }
    }
}
