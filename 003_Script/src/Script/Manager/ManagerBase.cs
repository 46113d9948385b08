/*
 * Base class for managers. The constructor gets the GameManager and subscribes five virtual hooks
 * to its lifecycle events, so a subclass overrides only the phases it needs. The
 * application-created hook caches the application.
 */
using Script.Manager.Game;
using UgcCore.GameApplicationCore;


namespace Script.Manager
{
    public abstract class ManagerBase
    {
        /// <summary>
        /// This runs while any subclass is being constructed, so a manager is wired to the events
        /// as soon as its instance exists.
        /// </summary>
        protected ManagerBase()
        {
            _gameManager = GameManager.GetInstance();
            _gameManager.GameLoadedEvent += OnGameLoaded;
            _gameManager.GameApplicationCreatedEvent += OnGameApplicationCreated;
            _gameManager.GameApplicationInitedEvent += OnGameApplicationInited;
            _gameManager.GameModuleInited += OnGameModuleInited;
            _gameManager.GameInitedEvent += OnGameInited;
        }

        protected virtual void OnGameModuleInited()
        {
        }

        protected virtual void OnGameInited()
        {
        }

        protected virtual void OnGameApplicationInited()
        {
        }

        protected virtual void OnGameApplicationCreated()
        {
            // An override that skips calling base leaves _gameApplication null.
            _gameApplication = _gameManager.GetApplication();
        }

        protected virtual void OnGameLoaded()
        {
        }

        protected T GetManager<T>() where T:ManagerBase
        {
            return _gameManager.GetManager<T>();
        }
        
        protected T GetModule<T>() where T:Module.GameModuleBase
        {
            return _gameManager.GetModule<T>();
        }
        
        protected readonly GameManager _gameManager;
        protected GameApplication _gameApplication;
    }
}
