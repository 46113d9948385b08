/*
 * Base for game modules. The constructor caches the GameManager and its application, and Init runs
 * the subclass hook OnInited only once per instance, so modules can subscribe to events there
 * without doubling up.
 */
using Script.Events;
using Script.Manager;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.UI;
using UgcCore.GameApplicationCore;

namespace Script.Module
{
    public abstract class GameModuleBase
    {
        protected readonly GameManager _gameManager;
        protected GameApplication      _gameApplication;
        private bool _isInited;

        protected GameModuleBase()
        {
            _gameManager     = GameManager.GetInstance();
            _gameApplication = _gameManager.GetApplication();
        }

        /// <summary>
        /// Returns this so the call can be chained. _isInited is set after OnInited returns, so an
        /// exception inside OnInited leaves the module uninitialized and a later Init tries again.
        /// </summary>
        public GameModuleBase Init()
        {
            if (_isInited)
            {
                return this;
            }

            OnInited();
            _isInited = true;
            return this;
        }

        protected virtual void OnInited()
        {
        }

        protected T GetManager<T>() where T : ManagerBase
        {
            return _gameManager.GetManager<T>();
        }

        protected T GetModule<T>() where T : GameModuleBase
        {
            return _gameManager.GetModule<T>();
        }
    }
}
