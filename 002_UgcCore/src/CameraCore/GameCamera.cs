/*
 * Owns the game camera. It takes a given Camera, Camera.main or a new one, and parents it under a
 * CameraContainer object. Projection, zoom level and the initial transform go to a 2D or 3D
 * GameCameraBase chosen by the config Type. Movement writes the camera's local position inside the
 * container, while shake offsets the container and resets it to the origin, so the two stack
 * instead of overwriting each other. Following, pause, resume and speed queries go to the active
 * CameraControllerBase component, which InitModule creates. Screen ratio and screen size are read
 * once at init.
 */
using System;
using System.Collections;
using UgcCore.Define;
using UgcCore.ExceptionCore;
using UgcCore.GameApplicationCore;
using UgcCore.Interfaces;
using UnityEngine;
#pragma warning disable CS1591


namespace UgcCore.CameraCore
{
    public sealed class GameCamera : GameApplicationModule
    {
        public event Action <float> CameraResizeEvent;
        public event Action CameraMoveEvent;
        public event Action ResetStartPointEvent;
        
        private Transform _cameraContainer;
        private Camera _camera;
        private Transform _cameraTransform;
        private readonly GameCameraConfig _cameraConfig;
        private GameCameraBase _cameraSetting;
        /// <summary>
        /// Width over height at init; GetViewSize multiplies the vertical extent by it to get the
        /// horizontal one.
        /// </summary>
        private float _screenRatio;
        private CameraControllerBase _cameraController;
        // 相机特效容器
        private GameCameraEffectContainer _effectContainer;
        
        /// <summary>
        /// Taken from Screen.currentResolution, which can differ from the Screen.width and
        /// Screen.height used for _screenRatio.
        /// </summary>
        private Vector2 _screenSize;
        private Vector2 _halfScreenSize;

        public Vector2 ViewStartPosition { get; private set; }

        public GameCamera(GameApplication application, GameCameraConfig cameraConfig, Camera camera = null) : base(application,
            cameraConfig)
        {
            _camera = camera;
            _cameraConfig = cameraConfig;

            InitModule();
        }

        protected override void InitModule()
        {
            if (!_camera) _camera = GetInitCamera();

            _cameraContainer = new GameObject("CameraContainer").transform;

            // 摄像机
            _cameraTransform = _camera.transform;
            // With worldPositionStays false the camera keeps its local values, so positions later
            // set by GameCameraBase are relative to the container.
            _cameraTransform.SetParent(_cameraContainer, false);
            
            // Type is an int, and any value other than Camera2D yields the perspective variant.
            if (_cameraConfig.Type == (int) GameCameraType.Camera2D)
            {
                _cameraSetting = new GameCamera2D(_camera, _cameraConfig);
            }
            else
            {
                _cameraSetting = new GameCamera3D(_camera, _cameraConfig);
            }
            
            // 自带的宽高比
            _screenRatio = (float)Screen.width / Screen.height;
            
            // Adds and enables the default controller as _cameraController; every forwarding
            // method below depends on it.
            AddCameraController<CameraController>(true);
            
            // 创建特效挂载点
            _effectContainer = new GameCameraEffectContainer(_cameraTransform);
            _screenSize = CalculateScreenSize();
            // Example: a 1920x1080 display gives a half size of 960x540.
            _halfScreenSize = _screenSize * 0.5f;
        }

        public void AddCameraController<T>(bool enableImmediately = false) where T : CameraControllerBase
        {
            var controller = _camera.GetComponent<T>();

            // An existing T is left untouched, even with enableImmediately true, so it does not
            // become the active controller.
            if (controller) return;

            controller = _camera.gameObject.AddComponent<T>();
            controller.Init(this);
            // A controller added disabled is not made active; EnableCameraController can switch to
            // it later.
            controller.enabled = enableImmediately;

            if (enableImmediately) _cameraController = controller;
        }

        public void RemoveCameraController<T>() where T : CameraControllerBase
        {
            var controller = _camera.GetComponent<T>();

            if (!controller)
            {
                return;
            }

            var components = _camera.GetComponents<T>();

            // 至少保留一个
            if (components.Length == 1)
            {
                return;
            }

            // GetComponent returned the first T, and DestroyImmediate removes it now, so the
            // lookup below already sees only the remaining ones.
            UnityEngine.Object.DestroyImmediate(controller);

            // Unity's overloaded null check is true for a destroyed component, so if the active
            // controller was removed, the first remaining T takes over.
            if (_cameraController == null)
            {
                _cameraController = _camera.GetComponents<T>()[0];
            }
        }
        
        public void EnableCameraController<T>(bool enabled) where T : CameraControllerBase
        {
            var controller = _camera.GetComponent<T>();

            if (controller == null)
            {
                return;
            }

            // The old active controller is disabled before the switch, so at most one controller
            // that went through here runs at a time.
            _cameraController.enabled = false;
            _cameraController = controller;
            _cameraController.enabled = enabled;
        }

        public bool GetIsStartMove()
        {
            return _cameraController.IsCameraMoving();
        }

        internal void SetViewStartPosition(Vector2 vector2)
        {
            ViewStartPosition = vector2;
            MoveTo(ViewStartPosition);
        }

        public void Move(Vector2 point)
        {
            // A zero offset returns early, so no CameraMoveEvent fires.
            if (point.x == 0 && point.y == 0) return;
            Vector3 localPosition = _cameraTransform.localPosition;
            localPosition.x += point.x;
            localPosition.y += point.y;
            // Only x and y change and z is kept, e.g. local (3, 4, -10) moved by (1, -2) becomes
            // (4, 2, -10).
            MoveTo(localPosition);
        }

        public void MoveTo(Vector2 point)
        {
            Vector3 localPosition = _cameraTransform.localPosition;
            localPosition.x = point.x;
            localPosition.y = point.y;
            _cameraTransform.localPosition = localPosition;
            CameraMoveEvent?.Invoke();
        }

        public void SetLevel(int level)
        {
            if (level < 0) return;
            // Accepts levels 0 through ZoomSizeList.Length. SetViewLevel maps level L to index L-1
            // clamped, so levels 0 and 1 both give the first size.
            if (level > _cameraConfig.ZoomSizeList.Length) return;
            _cameraSetting.SetViewLevel(level);
            CameraResizeEvent?.Invoke(_cameraConfig.Size);
        }

        public int GetViewLevel()
        {
            return _cameraSetting.ViewLevel;
        }

        /// <summary>
        /// 获取最大的相机尺寸
        /// </summary>
        /// <returns>最大相机尺寸</returns>
        public float GetMaxSize()
        {
            // Returns the last list entry, which is the largest only if ZoomSizeList is in
            // ascending order.
            return _cameraConfig.ZoomSizeList[_cameraConfig.ZoomSizeList.Length - 1];
        }

        /// <summary>
        /// 获取最小的相机尺寸
        /// </summary>
        /// <returns>最小的相机尺寸</returns>
        public float GetMinSize()
        {
            return _cameraConfig.ZoomSizeList[0];
        }

        public void ResetCameraStartPoint()
        {
            var ac = _gameApplication.GameApplicationConfig;
            var stageConfig = ac.StageConfigData;
            var left = -stageConfig.StageLeftPad;
            // Centers the view so its left edge sits StageLeftPad left of 0, e.g. width 20 and pad
            // 2 give centerX 8.
            var centerX = GetViewSize().x * 0.5f + left;

            var bottom = -stageConfig.StageBottomPad;
            var centerY = GetViewSize().y * 0.5f + bottom;

            // The position is set, and CameraMoveEvent raised, before ResetStartPointEvent fires.
            SetViewStartPosition(new Vector2(centerX, centerY));

            ResetStartPointEvent?.Invoke();
        }

        public void RefLineVisible()
        {
            _cameraController.RefLineVisible();
        }

        internal Camera GetCamera()
        {
            return _camera;
        }

        /// <summary>
        /// 返回摇动的容器
        /// </summary>
        /// <returns></returns>
        public GameObject GetCameraContainer()
        {
            return _cameraContainer.gameObject;
        }

        public Vector3 GetCameraSpeed()
        {
            return _cameraController.GetSpeed();
        }

        public Vector3 GetPosition()
        {
            return _cameraTransform.localPosition;
        }

        private Camera GetInitCamera()
        {
            var camera = Camera.main;

            if (camera)
            {
                return camera;
            }

            var go = new GameObject("GameCameraConfigData");

            camera = go.AddComponent<Camera>();

            return camera;
        }

        public void SetViewSize(float size)
        {
            _cameraSetting.SetViewSize(size);
        }

        public float GetLeftViewLine()
        {
            return _cameraController.GetLeftViewLine();
        }

        public Vector3 GetPositionFromScreenPoint(Vector2 screenPoint)
        {
            var position = _camera.ScreenToWorldPoint(screenPoint);

            // Depth is dropped so the result lies on the z = 0 plane.
            position.z = 0;

            return position;
        }

        /// <summary>
        /// 获取一个单位的可视范围 
        /// </summary>
        /// <returns></returns>
        public Vector2 GetViewSize()
        {
            // Example: an orthographic size of 5 and a 16:9 ratio give a height of 10 and a width
            // of about 17.78. For a perspective camera the same formula is applied to the field of
            // view.
            var h = 2 * _cameraSetting.GetViewSize();
            var v = _screenRatio * h;

            return new Vector2(v, h);
        }
        
        /// <summary>
        /// Same formula for any size, without touching the camera.
        /// </summary>
        public Vector2 GetViewSize(float size)
        {
            var h = 2 * size;
            var v = _screenRatio * h;

            return new Vector2(v, h);
        }

        public float GetScreenRatio()
        {
            return _screenRatio;
        }

        public void StartFollow(IMove coreObject)
        {
            _cameraController.StartFollow(coreObject);
        }

        /// <summary>
        /// 获取屏幕位置
        /// </summary>
        /// <param name="position">世界位置</param>
        /// <returns></returns>
        public Vector3 GetScreenPointFromWorldPosition(Vector3 position)
        {
            return _camera.WorldToScreenPoint(position);
        }

        public void Stop()
        {
            _cameraController.StopFollow();
        }

        public void Pause()
        {
            _cameraController.Pause();
        }

        public void Resume()
        {
            _cameraController.Resume();
        }

        public void RenderTexture(RenderTexture renderTexture, bool continued = false)
        {
            _camera.targetTexture = renderTexture;
            
            // Render draws one frame into the texture immediately.
            _camera.Render();

            // With continued true the texture stays the target for later frames until
            // StopRenderTexture.
            if (!continued) _camera.targetTexture = null;
        }

        public void StopRenderTexture()
        {
            _camera.targetTexture = null;
        }

        public Rect GetViewBounds()
        {
            var cameraSize = GetViewSize();
            // Uses the camera's world position, so any shake offset on the container is included.
            var left = _camera.transform.position.x - cameraSize.x * 0.5f;
            var bottom = _camera.transform.position.y - cameraSize.y * 0.5f;

            return new Rect(left, bottom, cameraSize.x, cameraSize.y);
        }
        
        /// <summary> 
        /// 获取屏幕尺寸 
        /// </summary>
        public Vector2 GetScreenSize() => _screenSize;

        /// <summary> 
        /// 获取屏幕宽高的一半
        /// </summary>
        public Vector2 GetHalfScreenSize() => _halfScreenSize; 

        private Vector2 CalculateScreenSize()
        {
            int width = Screen.currentResolution.width;
            int height = Screen.currentResolution.height;
            return new Vector2(width, height);
        }
        
        /// <summary>
        /// 获取摄像机在屏幕上的实际像素尺寸
        /// </summary>
        /// <returns></returns>
        public Vector2 GetScreenPixelDimensions()
        {
            Vector2 screenPixelDimensions = new Vector2(_camera.pixelWidth, _camera.pixelHeight);
            return screenPixelDimensions;
        }


        private Coroutine shakeCoroutine = null;
        
        /// <summary>
        /// 震动
        /// </summary>
        /// <param name="power"></param>
        /// <param name="span"></param>
        /// <param name="sustain"></param>
        public void Shake(float power, float span, float sustain = 0.1f)
        {
            // Each call starts a new ShakeExec and overwrites shakeCoroutine, so StopShake can
            // stop only the latest one.
            shakeCoroutine = _gameApplication.GetCoroutineExecutor().StartCoroutine(ShakeExec(power, span, sustain));
        }

        private IEnumerator ShakeExec(float power, float span, float sustain)
        {
            float timer = 0;

            var waitForSeconds = new WaitForSeconds(sustain);

            // The timer advances by deltaTime plus sustain per step, e.g. span 0.5, sustain 0.1
            // and deltaTime 0.016 give 5 jolts.
            while (timer < span)
            {
                float rndX = UnityEngine.Random.Range(-power, power);
                float rndY = UnityEngine.Random.Range(-power, power);

                // Create a Vector3 object with the random offsets.
                Vector3 offset = new Vector3(rndX, rndY, 0f);

                // Apply the random offset to the camera's position.
                _cameraContainer.position += offset;
                yield return waitForSeconds;
                // Resets to the origin rather than to the position before the jolt.
                _cameraContainer.position = Vector3.zero;

                timer += (Time.deltaTime + sustain);
            }

            shakeCoroutine = null;
        }

        public void StopShake()
        {
            if (shakeCoroutine != null)
            {
                _gameApplication.GetCoroutineExecutor().StopCoroutine(shakeCoroutine);
                shakeCoroutine = null;
            }

            // The container returns to the origin even when no shake is running.
            _cameraContainer.position = Vector3.zero;
        }
        
        public Script.Interfaces.IEffectContainer GetEffectContainer()
        {
            return _effectContainer;
        }
    }
}
