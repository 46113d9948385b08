/*
 * Central application object. It creates a GameApplicationController GameObject for per-frame and
 * lifecycle callbacks, sets up the resource loader and ObjectHolder, and registers itself as
 * CurrentApplication. Construction alone is incomplete: InitConfig must run once with a config
 * before the camera, stage, UI canvas, audio and input manager exist, and it then raises
 * ConfigInited. Lifecycle messages from the controller are re-raised as focus, pause and quit
 * events, and as an EventDispatcher it also routes named events.
 */
using UgcCore.ObjectCore;
using UgcCore.ResourcesCore;
using UgcCore.Interfaces;
using UgcCore.IOInput;
using UnityEngine;
using UnityEngine.EventSystems;
using UgcCore.AudioCore;
using UgcCore.CameraCore;
using UgcCore.EventCore;
using UgcCore.StageCore;
using UgcCore.UICore;
using Timer = UgcCore.TimerCore.Timer;

namespace UgcCore.GameApplicationCore
{
    public class GameApplication : EventDispatcher
    {
        /// <summary>
        /// Assigned at the end of the constructor, so anything reading it during construction still
        /// sees the earlier value.
        /// </summary>
        internal static GameApplication CurrentApplication;

        private IResourceLoader _gameResourcesLoader;

        private IOInputManager _ioInputManager;

        private readonly GameApplicationInfo _gameApplicationInfo;

        private GameApplicationController _gameApplicationController;

        /// <summary>
        /// Makes InitConfig one-shot; it is set only after ConfigInited handlers have run.
        /// </summary>
        private bool _configInited;

        public ObjectHolder ObjectHolder { get; private set; }

        public Stage AppStage { get; private set; }

        public UICanvas AppUiCanvas { get; private set; }

        public GameCamera AppCamera { get; private set; }

        public Audio AppAudio { get; private set; }

        public GameApplicationConfig GameApplicationConfig { get; private set; }

        public event System.Action ConfigInited;

        public event System.Action<bool> ApplicationFocusEvent;

        public event System.Action ApplicationQuitEvent;

        public event System.Action<bool> ApplicationPauseEvent;

        public GameApplication(GameApplicationInfo gameApplicationInfo)
        {
            if (gameApplicationInfo == null)
            {
                throw new System.ArgumentNullException(nameof(gameApplicationInfo));
            }

            _gameApplicationInfo = gameApplicationInfo;

            // The controller exists before the managers, and CurrentApplication is set last.
            InitController();

            InitNeededManager();

            CurrentApplication = this;
        }

        private void InitController()
        {
            var gameObject = new GameObject("GameApplication");

            _gameApplicationController = gameObject.AddComponent<GameApplicationController>();
        }

        private void InitNeededManager()
        {
            // A loader supplied in the info takes precedence over the default GameResources.
            _gameResourcesLoader = _gameApplicationInfo.GameResourcesLoader ?? new GameResources(this);
            ObjectHolder = new ObjectHolder(this);
        }

        private void InitManager()
        {
            // The keyboard executor is always the PC one, while the gesture executor falls back to
            // the finger one when none is supplied.
            var keyBoardExecutor = new IOInput.KeyBoardExecutor.PCKeyBoardExecutor();
            _ioInputManager = new IOInputManager(_gameApplicationInfo.GestureExecutor ??
                                                 new IOInput.GestureExecutor.FingerGestureExecutor(), keyBoardExecutor);
            _ioInputManager.UpdateGestureHandler(_gameApplicationInfo.GestureHandler);
        }

        private void InitModule()
        {
            // Modules are built in this order from the matching config sections and info objects.
            AppCamera = GetGameCamera();
            AppStage = GetAppStage();
            AppUiCanvas = GetUiCanvas();
            AppAudio = GetAudio();
        }

        public void InitConfig(GameApplicationConfig gameApplicationConfig)
        {
            if (_configInited) return;
            // Uses the config's bool conversion, which is a null check.
            if (!gameApplicationConfig)
            {
                throw new System.ArgumentNullException(nameof(gameApplicationConfig));
            }

            GameApplicationConfig = gameApplicationConfig;

            // Modules are built before the input manager, so ConfigInited listeners can already
            // use both.
            InitModule();
            InitManager();

            // GameApplicationManager subclasses subscribe to this in their constructors, so any
            // created after this call miss it.
            ConfigInited?.Invoke();

            _configInited = true;
        }

        private Stage GetAppStage()
        {
            return new Stage(this, GameApplicationConfig.StageConfigData,_gameApplicationInfo.Stage);
        }

        private GameCamera GetGameCamera()
        {
            return new GameCamera(this, GameApplicationConfig.GameCameraConfigData, _gameApplicationInfo.GameCamera);
        }

        private UICanvas GetUiCanvas()
        {
            return new UICanvas(this, GameApplicationConfig.UiCanvasConfigData, _gameApplicationInfo.UiCanvas,  _gameApplicationInfo.EventSystem);
        }

        private Audio GetAudio()
        {
            // Audio is created without module data.
            return new Audio(this, null);
        }

        public void DisposeResource()
        {
            _gameResourcesLoader.Dispose();
        }

        public IResourceLoader GetGameResourcesLoader()
        {
            return _gameResourcesLoader;
        }

        internal ObjectHolder GetObjectHolder()
        {
            return ObjectHolder;
        }

        /// <summary>
        /// The controller MonoBehaviour runs the coroutines, so they stop if its GameObject is
        /// destroyed or deactivated.
        /// </summary>
        public ICoroutineExecutor GetCoroutineExecutor()
        {
            return _gameApplicationController;
        }

        #region InputManager

        /// <summary>
        /// These input calls dereference _ioInputManager, which is created in InitConfig, so they
        /// throw if called before it.
        /// </summary>
        public void UpdateGestureHandler(IGestureHandler gestureHandler)
        {
            _ioInputManager.UpdateGestureHandler(gestureHandler);
        }

        public void UpdateKeyboardHandler(IkeyboardHandler keyboardHandler)
        {
            _ioInputManager.UpdateKeyboardHandler(keyboardHandler);
        }

        public void SetGestureEnabled(bool enabled)
        {
            _ioInputManager.GestureEnabled(enabled);
        }

        public void SetKeyboardEnabled(bool enabled)
        {
            _ioInputManager.KeyboardEnabled(enabled);
        }

        public T BindToIOInput<T>() where T : MonoBehaviour
        {
            return _ioInputManager.BindToIO<T>();
        }

        #endregion
        /// <summary>
        /// Called from the controller's Unity lifecycle messages.
        /// </summary>
        internal void FocusApplication(bool value)
        {
            ApplicationFocusEvent?.Invoke(value);
        }

        internal void PauseApplication(bool pause)
        {
            ApplicationPauseEvent?.Invoke(pause);
        }

        internal void QuitApplication()
        {
            ApplicationQuitEvent?.Invoke();
        }
    }
}
