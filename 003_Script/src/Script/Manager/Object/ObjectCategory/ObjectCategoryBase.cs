/*
 * Base for object categories, giving each subclass the object holder, stage, level manager and
 * object manager. All four are fetched from singletons in the constructor. The game application
 * must therefore exist before any category is constructed.
 */
using UgcCore.ObjectCore;
using Script.Manager.Game;
using Script.Manager.Level;
using UgcCore.StageCore;

namespace Script.Manager.Object.ObjectCategory
{
    public abstract class ObjectCategoryBase
    {
        protected ObjectHolder _objectHolder;
        protected Stage _stage;
        protected LevelManager _levelManager;
        protected ObjectManager _objectManager;

        protected ObjectCategoryBase()
        {
            this._objectHolder = GameManager.GetInstance().GetApplication().ObjectHolder;
            this._stage = GameManager.GetInstance().GetApplication().AppStage;
            this._levelManager = LevelManager.GetInstance();
            this._objectManager = ObjectManager.GetInstance();
        }
    }
}
