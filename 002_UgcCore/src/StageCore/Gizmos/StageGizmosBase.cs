/*
 * Base for stage gizmos. Stage.AddGizmos calls SetStage and then hands a new GameObject to
 * AddGizmosRenderer, where subclasses call this base to store it before adding their own
 * components.
 */
using UnityEngine;

namespace UgcCore.StageCore.Gizmos
{
    /// <summary>
    /// 舞台图形控件基类
    /// </summary>
    public abstract class StageGizmosBase
    {
        /// <summary>
        /// 图形控件对象
        /// </summary>
        protected GameObject _gizmosObject = null;

        /// <summary>
        /// 舞台
        /// </summary>
        protected Stage _stage = null;

        /// <summary>
        /// 控件显隐
        /// </summary>
        public bool Visible
        {
            // A destroyed object counts as absent, and activeSelf ignores a hidden parent such as
            // the container hidden by Stage.SuspendGizmosVisible.
            get => _gizmosObject && _gizmosObject.activeSelf;
            set
            {
                if (_gizmosObject != null) 
                    _gizmosObject.SetActive(value);
                // The hook runs even when no object has been attached yet.
                OnSetVisible(value);
            }
        }

        /// <summary>
        /// 获取图形控件名称
        /// </summary>
        public abstract string GetGizmosName();

        /// <summary>
        /// 添加图形渲染
        /// </summary>
        public virtual void AddGizmosRenderer(GameObject gameObject)
        {
            _gizmosObject = gameObject;
        }

        internal void SetStage(Stage stage)
        {
            _stage = stage;
        }

        protected virtual void OnSetVisible(bool visible)
        {
        }
    }
}
