/*
 * Base for managers tied to an application. A null argument falls back to CurrentApplication, and
 * overriding ConfigInit runs setup when ConfigInited fires.
 */
namespace UgcCore.GameApplicationCore
{
    public abstract class GameApplicationManager
    {
        protected readonly GameApplication _gameApplication;

        protected GameApplicationManager(GameApplication gameApplication)
        {
            _gameApplication = gameApplication ?? GameApplication.CurrentApplication;
            _gameApplication.ConfigInited += ConfigInit;
        }

        protected virtual void ConfigInit(){}
    }
}
