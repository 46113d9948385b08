/*
 * Keeps the game camera following one moving object. It waits until the object reaches a left
 * reference line, then scrolls right at the object's horizontal speed while easing or snapping
 * vertically. The bands are fractions of the view height from the camera config. OnCameraResize
 * turns them into offsets, and UpdateScreenLine turns those into world lines before each use.
 * StartFollow registers OnFixedUpdate with the Timer for the waiting phase. Once the object
 * crosses the left line, that handler unregisters itself and LateUpdate moves the camera every
 * frame, continuing from _newPos, which both phases share.
 */
using UnityEngine;
using UgcCore.GameApplicationCore;
using UgcCore.Interfaces;
using UgcCore.TimerCore;

namespace UgcCore.CameraCore
{
    [DisallowMultipleComponent]
    public class CameraController : CameraControllerBase
    {
        /// <summary>
        /// Distance from the view's left edge to the left line, in world units taken straight from
        /// config and not scaled by view size.
        /// </summary>
        private float _leftLineOffset;

        /// <summary>
        /// Heights of the four horizontal lines above the view bottom, each being view height times
        /// its percent. The upper pair bounds the upward easing band and the lower pair bounds the
        /// downward band.
        /// </summary>
        private float _upTopLineOffset;
        private float _upBottomLineOffset;

        private float _downTopLineOffset;
        private float _downBottomLineOffset;

        /// <summary>
        /// World positions of the lines, refreshed from the current view bounds by UpdateScreenLine
        /// before they are compared with the object.
        /// </summary>
        private float _leftLine;

        private float _upTopLine;
        private float _upBottomLine;

        private float _downTopLine;
        private float _downBottomLine;

        /// <summary>
        /// False while waiting for the object to reach the left line; true once horizontal
        /// scrolling has begun.
        /// </summary>
        private bool _isStartMove;
        /// <summary>
        /// Defaults that OnInited overwrites from config. They rise from bottom to top, and the
        /// easing divides by the gap between each pair.
        /// </summary>
        private float _upTopLinePercent = 0.83f;
        private float _upBottomLinePercent = 0.5f;
        private float _downTopLinePercent = 0.33f;
        private float _downBottomLinePercent = 0.167f;

        private Color LeftLineColor;
        private Color InnerHLineColor;
        private Color OutterHLineColor;


        /// <summary>
        /// Vertical clamp: the view top is kept at or below the stage height and the view bottom at
        /// or above zero.
        /// </summary>
        private float _topMax;
        private float _bottomMax;

        private GameApplication _gameApplication;
        /// <summary>
        /// Gains for the upward and downward easing; larger values close the gap faster.
        /// </summary>
        private float _kUp;
        private float _kDown;

        /// <summary>
        /// x is the object's horizontal speed taken at StartFollow. y is overwritten in LateUpdate
        /// with the camera's vertical move in that frame, not a per-second rate.
        /// </summary>
        private Vector2 _speed;

        /// <summary>
        /// Camera y recorded at StartFollow, the base for GetVOffsetRelativeOriginal.
        /// </summary>
        private float _originalY;

        /// <summary>
        /// Half the followed object's height, so the checks can use its top and bottom edges rather
        /// than its centre.
        /// </summary>
        private float _halfHeight;
        private bool _refLineVisible;

        private Material _material;

        protected override void OnInited()
        {
            base.OnInited();
            // Reads config through CurrentApplication, so a GameApplication with its config
            // already set must exist before Init runs.
            _gameApplication = GameApplication.CurrentApplication;
            _material = new Material(_gameApplication.GameApplicationConfig.StageConfigData.LineShader);
            _topMax = _gameApplication.GameApplicationConfig.StageConfigData.GetStageHeight();
            _bottomMax = 0;
            var cameraConfigData = _gameApplication.GameApplicationConfig.GameCameraConfigData;
            LeftLineColor = cameraConfigData.LeftLineColor;
            InnerHLineColor = cameraConfigData.InnerHLineColor;
            OutterHLineColor = cameraConfigData.OutterHLineColor;
            _leftLineOffset = cameraConfigData.LeftViewLineOffset;
            // Indices 0 to 3 map to down-bottom, down-top, up-bottom and up-top, so the config
            // list needs at least four entries.
            _downBottomLinePercent = cameraConfigData.ScreenViewLinePercent[0];
            _downTopLinePercent = cameraConfigData.ScreenViewLinePercent[1];
            _upBottomLinePercent = cameraConfigData.ScreenViewLinePercent[2];
            _upTopLinePercent = cameraConfigData.ScreenViewLinePercent[3];
            _kUp = cameraConfigData.K;
            _kDown = cameraConfigData.KDown;
            // Subscribing keeps the offsets in step with later view resizes, and the direct call
            // fills them now; the size argument is ignored.
            _gameCamera.CameraResizeEvent += OnCameraResize;
            OnCameraResize(0f);
        }

        public override bool IsCameraMoving()
        {
            return _isStartMove;
        }

        public override void RefLineVisible()
        {
            _refLineVisible = !_refLineVisible;
        }

        public override float GetLeftViewLine()
        {
            return _leftLine;
        }

        /// <summary>
        /// Derives the line offsets from the current view height; for example, height 10 with
        /// percent 0.83 gives an up-top offset of 8.3.
        /// </summary>
        private void OnCameraResize(float size)
        {
            _upTopLineOffset = _gameCamera.GetViewSize().y * _upTopLinePercent;
            _upBottomLineOffset = _gameCamera.GetViewSize().y * _upBottomLinePercent;
            _downTopLineOffset = _gameCamera.GetViewSize().y * _downTopLinePercent;
            _downBottomLineOffset = _gameCamera.GetViewSize().y * _downBottomLinePercent;
        }

        public bool IsCameraStarted()
        {
            return _isStartMove;
        }

        public override void Pause()
        {
            _isPause = true;
        }

        public override void Resume()
        {
            _isPause = false;
        }

        private void OnRenderObject()
        {
            if (!_refLineVisible) return;
            // Binds the line material so the immediate-mode GL lines below use it; the vertices
            // are world coordinates taken from the view bounds.
            _material.SetPass(0);
            var viewBounds = _gameCamera.GetViewBounds();
            GL.Begin(GL.LINES);
            DrawHLine(viewBounds.x + _leftLineOffset, viewBounds.y, viewBounds.x + _leftLineOffset, viewBounds.yMax,
                LeftLineColor);
            DrawHLine(viewBounds.x, viewBounds.y + _upTopLineOffset, viewBounds.xMax, viewBounds.y + _upTopLineOffset,
                OutterHLineColor);
            DrawHLine(viewBounds.x, viewBounds.y + _downBottomLineOffset, viewBounds.xMax,
                viewBounds.y + _downBottomLineOffset, OutterHLineColor);
            DrawHLine(viewBounds.x, viewBounds.y + _upBottomLineOffset, viewBounds.xMax,
                viewBounds.y + _upBottomLineOffset, InnerHLineColor);
            DrawHLine(viewBounds.x, viewBounds.y + _downTopLineOffset, viewBounds.xMax, viewBounds.y + _downTopLineOffset,
                InnerHLineColor);
            GL.End();
        }

        /// <summary>
        /// Emits one segment as a vertex pair for GL.LINES; the vertical left line is drawn through
        /// it too.
        /// </summary>
        private void DrawHLine(float startX, float startY, float endX, float endY, Color color)
        {
            GL.Color(color);
            GL.Vertex(new Vector3(startX, startY));
            GL.Vertex(new Vector3(endX, endY));
        }

        public override void StartFollow(IMove follow)
        {
            // Refreshes the offsets in case the view changed since init, then resets to the
            // waiting phase.
            OnCameraResize(0);
            _isStartMove = false;
            _followObject = follow;
            _speed.x = _followObject.GetHorizontalSpeed();
            _speed.y = _followObject.GetVerticalSpeed();
            _originalY = _camera.localPosition.y;
            _halfHeight = follow.GetSize().y * 0.5f;
            UpdateScreenLine(_gameCamera.GetViewBounds());
            Timer.AddFixedUpdateEvent(OnFixedUpdate);
        }

        private Vector2 _newPos;

        private void OnFixedUpdate(float time)
        {
            if (_followObject == null) return;
            if(_isPause){return;}
            var viewBounds = _gameCamera.GetViewBounds();
            UpdateScreenLine(viewBounds);
            _newPos = _camera.localPosition;
            if (!_isStartMove)
            {
                // Projects the object's x one step ahead so the camera starts on the tick where
                // the object would cross the line.
                var deltaX = _followObject.GetHorizontalSpeed() * Time.deltaTime;
                if (_leftLine < _followObject.GetPosition().x + deltaX)
                {
                    _isStartMove = true;
                    // Places the camera, taken as the view centre, so the left line lands on the
                    // object's next x. For example, width 20, left offset 4, object x 10 and step
                    // 0.2 give 16.2, so the left edge is 6.2 and the left line is 10.2.
                    _newPos.x = _followObject.GetPosition().x + viewBounds.width * 0.5f - _leftLineOffset + deltaX;
                }

                _newPos.y = CheckVertical(viewBounds, _newPos.y, Time.deltaTime);

                // While waiting, fixed ticks move the camera only vertically unless the start
                // triggers. After that, the next tick unregisters this handler and LateUpdate
                // carries on.
                _gameCamera.MoveTo(_newPos);
            }
            else Timer.RemoveFixedUpdateEvent(OnFixedUpdate);
        }

        /// <summary>
        /// Clearing the target makes OnFixedUpdate and LateUpdate return early; a fixed handler
        /// still registered stays registered.
        /// </summary>
        public override void StopFollow()
        {
            _followObject = null;
            _isStartMove = false;
        }

        private void LateUpdate()
        {
            if (_followObject == null) return;
            if(_isPause){return;}
            if (!_isStartMove)
            {
                return;
            }

            // Continues from _newPos rather than reading the camera back, so x grows by horizontal
            // speed times frame time on every frame.
            var viewBounds = _gameCamera.GetViewBounds();
            UpdateScreenLine(viewBounds);
            var newY = CheckVertical(viewBounds, _newPos.y, Time.deltaTime);
            // Stores this frame's vertical camera change as the speed's y component.
            _speed.y = newY - _newPos.y;
            _newPos.y = newY;
            if (!_isStartMove) return;
            _newPos.x = _newPos.x + _followObject.GetHorizontalSpeed() * Time.deltaTime;
            _gameCamera.MoveTo(_newPos);
        }

        private void UpdateScreenLine(Rect viewBound)
        {
            _leftLine = _leftLineOffset + viewBound.x;
            _upTopLine = _upTopLineOffset + viewBound.y;
            _upBottomLine = _upBottomLineOffset + viewBound.y;
            _downTopLine = _downTopLineOffset + viewBound.y;
            _downBottomLine = _downBottomLineOffset + viewBound.y;
        }

        public override Vector2 GetSpeed()
        {
            return _speed;
        }

        /// <summary>
        /// Checks the zones in order. If the object top is at or over the up-top line, the camera
        /// snaps so the top sits on that line. A centre above up-bottom eases the camera up. A
        /// bottom at or under down-bottom snaps so the bottom sits on that line. A centre below
        /// down-top eases the camera down. Otherwise y is kept. Snaps ignore deltaTime, while
        /// easing scales by it.
        /// </summary>
        private float CheckVertical(Rect bounds, float originalY, float deltaTime)
        {
            var position = _followObject.GetPosition();
            if ((position.y + _halfHeight) >= _upTopLine)
            {
                // Snap example: view height 10 and up-top offset 8.3 with an object top at 20 give
                // 20 - 8.3 + 5 = 16.7. The result is then capped so the view top stays under
                // _topMax.
                return Mathf.Min(_topMax - bounds.height * 0.5f,
                    position.y + _halfHeight -
                    (_upTopLineOffset - bounds.height * 0.5f));
            }
            else if (position.y > _upBottomLine)
            {
                var yOffset = position.y - _upBottomLine;
                // Mathf.Lerp clamps t to 0..1, so the rate is yOffset times min(1, k * yOffset /
                // band). For example, yOffset 1, band 3.3 and k 2 give about 0.61 per second,
                // which grows with the square of the distance until t reaches 1.
                var offset = Mathf.Lerp(0, yOffset, _kUp * yOffset / (_upTopLineOffset - _upBottomLineOffset));
                offset *= deltaTime;
                return Mathf.Min(_topMax - bounds.height * 0.5f, originalY + offset);
            }
            else if (position.y - _halfHeight <= _downBottomLine)
            {
                var newY = position.y - _halfHeight + (bounds.height * 0.5f -
                                                       _downBottomLineOffset);
                // Floor keeps the view bottom at or above _bottomMax.
                return Mathf.Max(_bottomMax + bounds.height * 0.5f, newY);
            }
            else if (position.y < _downTopLine)
            {
                var yOffset = _downTopLine - position.y;
                // Mirror of the upward easing, measured down from the down-top line.
                var offset = Mathf.Lerp(0, yOffset, _kDown * yOffset / (_downTopLineOffset - _downBottomLineOffset));
                offset *= deltaTime;
                return Mathf.Max(_bottomMax + bounds.height * 0.5f, originalY - offset);
            }
            else return originalY;
        }

        /// <summary>
        /// Vertical camera displacement since the last StartFollow.
        /// </summary>
        public float GetVOffsetRelativeOriginal()
        {
            return _camera.localPosition.y - _originalY;
        }
    }
}
