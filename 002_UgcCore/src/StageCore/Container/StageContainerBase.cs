/*
 * Base for stage containers; each one wraps a single scene transform that objects are parented
 * under, and toggling its active state shows or hides the whole group.
 */
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace UgcCore.StageCore.Container
{
    /// <summary>
    /// 布局,对物体操作的对象,是对unity gameObject的操作
    /// </summary>
    public abstract class StageContainerBase
    {
        protected StageContainerBase()
        {
            // This runs inside the base constructor, before subclass fields and constructors run,
            // so GetContainerName overrides must not depend on instance state.
            CreateContainer();
        }
        internal  void Init()
        {
            Inited();
        }

        protected virtual void Inited()
        {
         
        }

        internal GameApplication InnerGameApplication
        {
            set => _gameApplication = value;
        }
        
        protected abstract string GetContainerName();
        
        private void CreateContainer()
        {
            _containerTransform = new GameObject(GetContainerName()).transform;
        }

        internal void SetParent(Transform parent)
        {      
            // With worldPositionStays false the local transform is kept, so the container takes
            // its placement from the new parent.
            _containerTransform.SetParent(parent,false);
        }

        public virtual void AddObject(CoreObject coreObject)
        {
            coreObject.SetParent(_containerTransform);
        }

        public virtual void AddObject(Transform transform)
        {
            // Unity's object truth test skips both null and destroyed transforms.
            if(transform)
                transform.SetParent(_containerTransform,false);
        }

        public void SetVisible(bool visible)
        {
            _containerTransform.gameObject.SetActive(visible);
        }

        internal Transform _containerTransform;
        protected GameApplication _gameApplication;
    }
}
