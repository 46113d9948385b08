/*
 * Base for application modules that hold the application and their module data. Subclasses supply
 * InitModule, and the bool conversion is just a null check.
 */
namespace UgcCore.GameApplicationCore
{
    public abstract class GameApplicationModule
    {
        protected GameApplicationModuleData _data;

        protected GameApplication _gameApplication;

        protected abstract void InitModule();

        protected GameApplicationModule(GameApplication application, GameApplicationModuleData data)
        {
            _gameApplication = application;
            _data = data;
        }

        public static implicit operator bool(GameApplicationModule appModule)
        {
            return appModule != null;
        }
    }
}
