/*
 * Abstract base for UI components. Init stores the application's UI canvas and the given event
 * center, then calls the OnInited hook, and subclasses report their layer through GetLayerIndex.
 * Visible keeps a flag and applies it through SetVisible, which by default activates or
 * deactivates the GameObject.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace UgcCore.UICore
{
    using GameApplicationCore;

    public abstract class UIMonoBehaviour : MonoBehaviour
    {
        private RectTransform _rectTransform;
        /// <summary>
        /// Starts true whatever the GameObject's real active state is; only the setter applies it.
        /// </summary>
        private bool _visible = true;
        protected UIEventCenter _uiEventCenter;
        protected UICanvas _canvas;

        public abstract int GetLayerIndex();

        internal void Init(UIEventCenter uiEventCenter)
        {
            this._canvas = GameApplication.CurrentApplication.AppUiCanvas;
            this._uiEventCenter = uiEventCenter;
            OnInited();
        }

        protected virtual void OnInited()
        {
        }

        public bool Visible
        {
            get { return this._visible; }
            set
            {
                this._visible = value;
                this.SetVisible();
            }
        }

        protected virtual void SetVisible()
        {
            gameObject.SetActive(_visible);
        }

        public RectTransform rectTransform
        {
            get
            {
                // The Unity bool check also fetches the component again after the cached one is
                // destroyed.
                if (!_rectTransform)
                {
                    _rectTransform = this.GetComponent<RectTransform>();
                }

                return _rectTransform;
            }
        }
    }
}
