/*
 * Boots the game as a single shared instance. Init creates the analysis center, initializes
 * platform and settings, registers the managers, builds the GameApplication from the scene's main
 * camera, Canvas and EventSystem, and then starts the resource loader. When the loader raises
 * LoadCompleteEvent, LoadingComplete finishes startup in a fixed order: it marks the game loaded,
 * configures the application, initializes the edit actions and modules, builds the GameState that
 * receives gesture and keyboard input, and finally raises GameInitedEvent. Managers and modules
 * are stored by their concrete type, and GetManager and GetModule return null until that type is
 * registered.
 */
using System;
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Zip;
using Script.DataAnalysis;
using Script.GameEditor.EditorAction;
using Script.LoginPlatform;
using Script.Manager.Config;
using Script.Manager.Game.State;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Manager.Object;
using Script.Manager.Storage;
using Script.Module;
using Script.Module.Account;
using Script.Module.Ads;
using Script.Module.Control;
using Script.Module.Currency;
using Script.Module.Debug;
using Script.Module.DrassingMirror;
using Script.Module.Effects;
using Script.Module.Friend;
using Script.Module.GameReward;
using Script.Module.Item;
using Script.Module.KeywordFilter;
using Script.Module.Loading;
using Script.Module.Resource;
using Script.Module.Revive;
using Script.Module.Stage;
using Script.Module.System;
using Script.Module.Tutorial;
using Script.Module.UI;
using Script.Module.View;
using UgcCore.GameApplicationCore;
using UgcCore.IOInput;
using UnityEngine;

namespace Script.Manager.Game
{
    public class GameManager
    {
        /// <summary>
        /// Created eagerly with the class, so GetInstance never returns null.
        /// </summary>
        private static readonly GameManager _instance = new GameManager();
        private Dictionary<Type, ManagerBase> _managerDictionary = new Dictionary<Type, ManagerBase>();

        private Dictionary<Type, GameModuleBase> _moduleDictionary = new Dictionary<Type, GameModuleBase>();
        private GameApplication _application;


        private Script.Manager.Game.State.GameState _gameState;
        private LoadingManagerBase _loadingManager;

        private GameManager() { }


        public bool HasLoaded { get; private set; }


        public DataAnalysisCenter AnalysisCenter { get; private set; }

        public static GameManager GetInstance() { return _instance; }

        /// <summary>
        /// These events fire in order: ApplicationCreated (inside Init), then Loaded,
        /// ApplicationInited, ModuleInited and Inited (inside LoadingComplete). A listener must
        /// subscribe before the step that raises its event.
        /// </summary>
        public event Action GameLoadedEvent;
        public event Action GameApplicationCreatedEvent;
        public event Action GameApplicationInitedEvent;
        public event Action GameModuleInited;
        public event Action<GameStateDefine> GameStateChangedEvent;
        public event Action GameInitedEvent;


        public GameApplication GetApplication() { return _application; }


        public void Init()
        {
            // Must exist before InitManager, because InitLoadingManager passes the loader to
            // AnalysisCenter.SetLoader.
            AnalysisCenter = new DataAnalysisCenter();
            GamePlatform.Init();

            // Settings are applied before the managers are registered. The setters reach
            // AudioManager directly through GetInstance.
            GameSetting.Init();
            InitGameSetting();
            InitManager();
            CreateApplication();
            // Started last, after the loader's completion handler is attached. The rest of startup
            // runs in LoadingComplete.
            LoadingGame();
        }


        private void InitGameSetting()
        {
            //解除锁屏的限制
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Flat;
            RenderSettings.ambientLight = Color.white;
        }


        /// <summary>
        /// Skips the call when an event has no subscribers.
        /// </summary>
        private void DispatchEvent(Action eventAction) { if (eventAction != null) eventAction(); }


        /// <summary>
        /// 创建GameApplication
        /// </summary>
        private void CreateApplication()
        {
            var applicationInfo = new GameApplicationInfo();
            applicationInfo.GameCamera = Camera.main;
            // Looked up by name, so the scene must contain GameObjects named exactly "Canvas" and
            // "EventSystem" with those components.
            applicationInfo.UiCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
            applicationInfo.EventSystem = GameObject.Find("EventSystem").GetComponent<UnityEngine.EventSystems.EventSystem>();

            _application = new GameApplication(applicationInfo);
            DispatchEvent(GameApplicationCreatedEvent);
        }


        /// <summary>
        /// 加载游戏资源
        /// </summary>
        private void LoadingGame() { _loadingManager.Load(); }


        private void LoadingComplete()
        {
            // Unsubscribes first, so a later completion from the same loader cannot run the
            // startup sequence twice.
            _loadingManager.LoadCompleteEvent -= LoadingComplete;
            GameLoaded();
            // Reads its config from DataConfigManager, which InitManager registered before loading
            // began.
            InitGameApplication();
            GameApplicationInited();
            InitModule();
            // Runs after InitModule because GameState's key handlers call GetModule<UIModule>()
            // and its constructor reads the application.
            InitState();
            AnalysisCenter.Init();

            DispatchEvent(GameInitedEvent);
        }


        private void InitGameApplication()
        {
            _application.InitConfig(GetManager<DataConfigManager>().GetGameApplicationConfig());
            _application.SetGestureEnabled(true);
            _application.SetKeyboardEnabled(true);
            _application.AppCamera.ResetCameraStartPoint();
        }


        private void GameApplicationInited()
        {
            EditAction.Init(_application);
            DispatchEvent(GameApplicationInitedEvent);
        }


        private void GameLoaded()
        {
            HasLoaded = true;
            DispatchEvent(GameLoadedEvent);
        }


        private void InitModule()
        {
            AddModule(new RestrictWordFilterModule());
            AddModule(new AccountModule());
            AddModule(new StageModule());
            AddModule(new UIModule());
            AddModule(new RewardModule());
            AddModule(new SystemModule());
            AddModule(new ViewModule());
            AddModule(new EffectModule());
            AddModule(new HotKeyModule());
            AddModule(new ResourceModule());
            AddModule(new CurrencyModule());
            AddModule(new PlayerItem());
            AddModule(new ShopModule());
            AddModule(new RemoteMusicModule());
            AddModule(new PlayerControlModule());
            AddModule(new FriendModule());
            AddModule(new DrassingMirror());
            AddModule(new GameRequestModule());
            AddModule(new ReviveModule());
            AddModule(new MailModule());
            AddModule(new TutorialModule());
            AddModule(new AdsModule());
            AddModule(new DebugModule());
            DispatchEvent(GameModuleInited);
        }


        private void AddModule(GameModuleBase gameModule)
        {
            var moduleType = gameModule.GetType();
            // Duplicates are detected by runtime type. A second instance of the same module class
            // is dropped without its Init being called.
            if (_moduleDictionary.ContainsKey(moduleType)) return;

            _moduleDictionary.Add(moduleType, gameModule);
            gameModule.Init();
        }


        public T GetModule<T>() where T : GameModuleBase
        {
            // The match uses the exact typeof(T). Asking with a base class of a registered module
            // returns null.
            if (_moduleDictionary.TryGetValue(typeof(T), out var module)) return module as T;
            return default;
        }


        private void InitManager()
        {
            InitLoadingManager();
            AddManager(DataConfigManager.GetInstance());
            AddManager(ObjectManager.GetInstance());
            AddManager(LocalStorageManager.GetInstance());
            AddManager(AudioManager.GetInstance());
            AddManager(NetManager.GetInstance());
            AddManager(LevelManager.GetInstance());
        }


        private void InitLoadingManager()
        {
            // Set before the loader is created, so the loader's zip handling uses this setting.
            ZipStrings.CodePage = 0;

            _loadingManager = new MobileResourceLoader();
            AnalysisCenter.SetLoader(_loadingManager);
            // This subscription is the only path into LoadingComplete.
            _loadingManager.LoadCompleteEvent += LoadingComplete;
        }


        public void AddManager(ManagerBase manager)
        {
            // The duplicate check compares instances, not types. Re-adding the same singleton is
            // ignored, but a different instance of an already registered type reaches
            // Dictionary.Add, which throws.
            if (!_managerDictionary.ContainsValue(manager)) _managerDictionary.Add(manager.GetType(), manager);
        }


        public T GetManager<T>() where T : ManagerBase
        {
            if (_managerDictionary.TryGetValue(typeof(T), out var manager)) return manager as T;
            return default;
        }


        private void InitState()
        {
            // Only one GameState is ever built. Repeated calls keep the first one and its handler
            // registrations.
            if (_gameState != null) return;
            _gameState = new Script.Manager.Game.State.GameState();
            // The GameState becomes the application's receiver for both gesture and keyboard
            // input.
            _application.UpdateGestureHandler(_gameState);
            _application.UpdateKeyboardHandler(_gameState);

            // Re-raises state changes as GameManager.GameStateChangedEvent, so listeners do not
            // need a reference to GameState.
            _gameState.GameStateChangedEvent += StateChanged;
        }


        private void StateChanged(GameStateDefine gameStateDefine) { GameStateChangedEvent?.Invoke(gameStateDefine); }


        public GameStateDefine GetCurrentState()
        {
            // Reports Empty before InitState has run.
            if (_gameState != null) return _gameState.CurrentState;

            return GameStateDefine.Empty;
        }
    }
}
