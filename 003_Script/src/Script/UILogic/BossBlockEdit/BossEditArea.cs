/*
 * Drives the boss-edit stage view: a raw image showing the camera render, scrollbars that pan the
 * camera, a marker flag per key frame, and pointer input for adding points or recording a drawn
 * track. Awake sizes the render area to the screen aspect and places the player and attack boxes,
 * and OnEnable then builds the line renderer. A click in AddPosition state raises AddPointEvent
 * with a point in screen-pixel scale. A press in DrawTrack state clears the current frame's track
 * and samples the pointer each fixed update until release or exit. Flags are stored by key-frame
 * name, and AddBar, RemoveBar and SelectBar all look them up by that name.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using UgcCore.EventCore;
using UgcCore.TimerCore;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Object = UnityEngine.Object;

namespace Script.UILogic.BossBlockEdit
{
    public class BossEditArea : MonoBehaviour
    {
        public RawImage StageRender;
        public Image StageRenderBg;
        public Scrollbar HScrollBar;
        public Scrollbar VScrollBar;
        private UgcCore.GameApplicationCore.GameApplication _app;
        private RectTransform _renderRectTransform;
        private BossEditState _currentState;
        /// <summary>
        /// Keyed by BossKeyFrame.Name; AddBar uses Dictionary.Add, so a second frame with an
        /// existing name throws an ArgumentException.
        /// </summary>
        private Dictionary<string, BossEditFlag> _positionList = new Dictionary<string, BossEditFlag>();
        private BossEditCopyData _data;
        /// <summary>
        /// Carries the click position relative to the render rect, already multiplied by
        /// _uiToScreenScale.
        /// </summary>
        public event Action<Vector2> AddPointEvent;
        public event Action<BossKeyFrame> BarFlagSelectedEvent;
        public Transform FlagContainer;
        public BossEditFlag StartPoint;
        /// <summary>
        /// Template cloned by AddBar; it stays hidden itself.
        /// </summary>
        public BossEditFlag NormalPoint;
        public RectTransform PlayerArea;
        public RectTransform AttackArea;
        /// <summary>
        /// Previous track sample; reset to zero at each draw start, so a first sample within 0.2 of
        /// the origin is skipped.
        /// </summary>
        private Vector2 _lastPoint;
        /// <summary>
        /// Screen pixels per UI unit of the render rect's width. UI points are multiplied by it,
        /// and each flag divides by it to go back.
        /// </summary>
        private float _uiToScreenScale;
        private VectorLine _lineRender;
        private Vector2 _startPoint;
        /// <summary>
        /// Key frame that receives recorded track points; while null, presses do not record.
        /// </summary>
        private BossKeyFrame _frame;
        /// <summary>
        /// Camera centre range behind the horizontal scrollbar (x is the minimum, y the maximum);
        /// _vRange holds the same for the vertical one.
        /// </summary>
        private Vector2 _hRange;
        private Vector2 _vRange;
        /// <summary>
        /// Flag whose outline is currently shown.
        /// </summary>
        private BossEditFlag _currFlag;

        private void Awake()
        {
            NormalPoint.gameObject.SetActive(false);
            _renderRectTransform = StageRender.GetComponent<RectTransform>();
            HScrollBar.onValueChanged.AddListener(OnHMove);
            VScrollBar.onValueChanged.AddListener(OnVMove);

            GameObject renderGameObject = StageRenderBg.gameObject;
            // Input goes to the background image. Exit is handled like a release, so recording
            // stops when the pointer leaves.
            UIEventTrigger.Get(renderGameObject).onClick += OnClickRender;
            UIEventTrigger.Get(renderGameObject).onDown += OnDrawStart;
            UIEventTrigger.Get(renderGameObject).onUp += OnDrawStop;
            UIEventTrigger.Get(renderGameObject).onExit += OnDrawStop;

            // Runs after _renderRectTransform is cached, because it reads that rect's size to
            // compute _uiToScreenScale.
            InitRender();
        }

        public event Action DrawStopEvent;

        private void OnEnable()
        {
            // A new line is built on every enable; Clear destroys it.
            _lineRender = new VectorLine("Line", new List<Vector2>(), 1.0f, LineType.Continuous, Joins.Fill);
            _lineRender.drawTransform = StageRender.transform;
            _lineRender.rectTransform.SetParent(StageRender.transform, true);
            // Takes a sibling index one below FlagContainer's; in UGUI, earlier siblings draw
            // first.
            _lineRender.rectTransform.SetSiblingIndex(FlagContainer.GetSiblingIndex() - 1);
            _lineRender.lineWidth = 15;
        }

        private void Update()
        {
        }

        public void Clear()
        {
            // Besides destroying the line, this drops the recording frame and removes the
            // highlight from the selected flag.
            VectorLine.Destroy(ref _lineRender);
            _frame = null;
            if (_currFlag)
            {
                _currFlag.IsSelected = false;
            }

            _currFlag = null;
        }

        public void ClearSelect()
        {
            _frame = null;
        }

        private void InitRender()
        {
            // Fits the render rect inside its parent size at the screen's aspect. For example, a
            // 1920x1080 screen in a 1000x800 area: 1.78 is not below 1.25, so the width stays 1000
            // and the height becomes 1000*1080/1920 = 562.5.
            RectTransform renderRect = StageRender.GetComponent<RectTransform>();
            Vector2 parentSize = renderRect.rect.size;
            Vector2 screenDimensions = DataConfigManager.GetInstance().GetScreenPixelDimensions();
            Vector2      size;
            // 设置渲染区域size
            if (screenDimensions.x / screenDimensions.y < parentSize.x / parentSize.y)
            {
                size.y = parentSize.y;
                size.x = parentSize.y * screenDimensions.x / screenDimensions.y;
            }
            else
            {
                size.x = parentSize.x;
                size.y = parentSize.x * screenDimensions.y / screenDimensions.x;
            }

            renderRect.sizeDelta = size;

            // For example, Screen.width 1920 over a rect width of 1000 gives 1.92 screen pixels
            // per UI unit.
            _uiToScreenScale = Screen.width / _renderRectTransform.sizeDelta.x; //计算屏幕像素对UGUI画布的比例

            _app = Manager.Game.GameManager.GetInstance().GetApplication();
            StageConfigData config     = DataConfigManager.GetInstance().GetConfigData<StageConfigData>("stage_data");
            float           x          = config.TriggerCameraMoveOffset;
            Vector2         view       = _app.AppCamera.GetViewSize();
            // World units become UI units through the view-width ratio. Subtracting half the rect
            // size re-expresses this bottom-left-based offset relative to the rect's centre.
            float           x1         = x / view.x * renderRect.sizeDelta.x;
            float           y1         = 0.4f * renderRect.sizeDelta.y;
            Vector3         playerSize = Manager.Object.ObjectManager.GetInstance().GetPlayer().GetSize();
            PlayerArea.anchoredPosition = new Vector2(x1, y1) - renderRect.sizeDelta * 0.5f;
            // The player's world size is scaled per axis by rect size over view size.
            float x2 = playerSize.x / view.x * renderRect.sizeDelta.x;
            float y2 = playerSize.y / view.y * renderRect.sizeDelta.y;
            PlayerArea.sizeDelta = new Vector2(x2, y2);


            PhysicsPlayerSettings playerData   = DataConfigManager.GetInstance().GetDefaultPlayerData(Manager.Level.LevelManager.GetInstance().GetLevelMode());
            Vector2               parentRation = renderRect.sizeDelta;
            // The combat area's size and offset are scaled per axis (component-wise Vector2
            // operations) from world to UI units, and the offset is applied from PlayerArea's
            // position.
            Vector2               targetSize   = playerData.combatAreaSize * parentRation / view;
            Vector2               anchoredPosition = PlayerArea.anchoredPosition +
                                                     playerData.combatAreaOffset * parentRation / view;
            AttackArea.anchoredPosition = anchoredPosition;
            AttackArea.sizeDelta = targetSize;
        }
        public void ChangeState(BossEditState state)
        {
            _currentState = state;
            foreach (BossEditFlag position in _positionList.Values)
            {
                // Flags are disabled while drawing. BossEditFlag.OnDisable then turns off its
                // raycast target, so presses reach the background and start recording.
                position.enabled = !(_currentState == BossEditState.DrawTrack);
            }
        }

        private void OnDrawStop(GameObject obj)
        {
            // Also fires on pointer exit, so DrawStopEvent can fire without a preceding draw
            // start.
            Timer.RemoveFixedUpdateEvent(OnRecord);
            DrawStopEvent?.Invoke();
        }

        private void OnRecord(float time)
        {
            // Sampled at fixed-update rate. A point closer than 0.2 to the last sample is skipped,
            // so a resting pointer adds no duplicates.
            Vector2 screenPoint = GetUiToScreenPoint(out _);
            if (Vector2.Distance(screenPoint, _lastPoint) < 0.2f)
            {
                return;
            }

            _lastPoint = screenPoint;
            _frame.Track.PositionList.Add(screenPoint);
        }

        private void OnDrawStart(GameObject obj)
        {
            // Needs DrawTrack state and a frame set through SetFrame; otherwise the press is
            // ignored.
            if (_currentState != BossEditState.DrawTrack || _frame == null)
            {
                return;
            }

            // Each new stroke replaces the frame's whole track.
            _frame.Track.PositionList.Clear();
            _lastPoint = Vector2.zero;
            Timer.AddFixedUpdateEvent(OnRecord);
        }

        public void SetFrame(BossKeyFrame frame)
        {
            _frame = frame;
        }

        private void OnClickRender(GameObject obj)
        {
            if (_currentState != BossEditState.AddPosition)
            {
                return;
            }

            Vector2 point = GetUiToScreenPoint(out _);
            AddPointEvent?.Invoke(point);
        }

        /// <summary>
        /// 将点击的屏幕坐标转成相对UI的坐标
        /// </summary>
        private Vector2 GetUiToScreenPoint(out Vector2 point)
        {
            // The out value receives the raw UI point relative to the render rect. The return
            // value scales it, e.g. (100, 50) at scale 1.92 becomes (192, 96).
            point = Vector2.zero;
            _app.AppUiCanvas.ScreenPointToUIPoint(Input.mousePosition, out point, _renderRectTransform);
            return point * _uiToScreenScale;
        }

        private void OnHMove(float arg)
        {
            Vector3 position = _app.AppCamera.GetPosition();
            // Maps the 0..1 scrollbar value linearly onto _hRange; for example, range (-5, 15) at
            // 0.25 gives x = 0.25*20 - 5 = 0.
            position.x = arg * (_hRange.y - _hRange.x) + _hRange.x;
            _app.AppCamera.MoveTo(position);
        }

        private void OnVMove(float arg)
        {
            Vector3 position = _app.AppCamera.GetPosition();
            position.y = arg * (_vRange.y - _vRange.x) + _vRange.x;
            _app.AppCamera.MoveTo(position);
        }

        public void ClearView()
        {
            _app.AppCamera.StopRenderTexture();
        }

        public void SetView(BossEditCopyData editCopyData)
        {
            _data = editCopyData;

            InitBarFlag();
        }



        private void InitBarFlag()
        {
        }

        private void OnBarFlagSelect(BossKeyFrame obj)
        {
            BarFlagSelectedEvent?.Invoke(obj);
        }

        private void CaculateScrollBarValue()
        {
            Rect viewSize   = _app.AppCamera.GetViewBounds();
            Rect cameraArea = _app.AppStage.GetViewArea();
            // The camera centre may range from the stage view area's left edge plus half the
            // camera width to its right edge minus half, so the view stays inside the area. The
            // scrollbar value is the camera's position inverted through that mapping.
            _hRange.x = _app.AppStage.GetViewArea().x + viewSize.width * 0.5f;
            _hRange.y = cameraArea.xMax - viewSize.width * 0.5f;
            HScrollBar.value = (_app.AppCamera.GetPosition().x - _hRange.x) / (_hRange.y - _hRange.x);

            _vRange.x = _app.AppStage.GetViewArea().y + viewSize.height * 0.5f;
            _vRange.y = cameraArea.yMax - viewSize.height * 0.5f;
            VScrollBar.value = (_app.AppCamera.GetPosition().y - _vRange.x) / (_vRange.y - _vRange.x);
        }

        public void AddBar(BossKeyFrame infoFrame)
        {
            // The clone inherits the template's inactive state. Its Awake, which caches
            // transform.parent, therefore runs on SetActive(true), once it is already under
            // FlagContainer.
            BossEditFlag  flag = Instantiate(NormalPoint, FlagContainer, false);
            flag.gameObject.SetActive(true);
            flag.name = infoFrame.Name;
            BossEditFlag info = flag.GetComponent<BossEditFlag>();
            // The ratio must be set before the flag's Update divides the frame position by it.
            info.SetRatio(_uiToScreenScale);
            info.SetData(infoFrame);
            info.SelectedEvent += OnBarFlagSelect;
            _positionList.Add(infoFrame.Name, info);
        }

        public void RemoveBar(string barName)
        {
            
            if (_positionList.TryGetValue(barName, out BossEditFlag bar))
            {
                // Stops recording into a frame whose flag is being removed.
                if (_frame != null &&_frame.Name == barName)
                {
                    _frame = null;
                }
                // Destroyed at once rather than at frame end, so the object is gone before the
                // dictionary entry is removed.
                DestroyImmediate(bar.gameObject);
                _positionList.Remove(barName);
            }
        }

        public void SelectBar(BossKeyFrame bossKeyFrame)
        {
            // The old flag is always unhighlighted. If the new name is not found, nothing is
            // highlighted, but _currFlag still refers to the old flag.
            if (_currFlag != null)
            {
                _currFlag.IsSelected = false;
            }

            if (_positionList.TryGetValue(bossKeyFrame.Name, out BossEditFlag bar))
            {
                bar.IsSelected = true;
                _currFlag      = bar;
            }
        }
    }
}
