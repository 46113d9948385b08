/*
 * Abstract base for module data given to GameApplicationModule. Only subclasses can be built, and
 * its bool conversion is just a null check.
 */
namespace UgcCore.GameApplicationCore
{
    public abstract class GameApplicationModuleData
    {
        public static implicit operator bool(GameApplicationModuleData appModuleData)
        {
            return appModuleData != null;
        }

        protected GameApplicationModuleData()
        {
        }
    }
}
