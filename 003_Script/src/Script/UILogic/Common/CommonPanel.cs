/*
 * Base for ordinary UI panels that are opened and closed by event name through a shared dispatcher
 * and by the close hotkey. On initialization the panel hides itself and registers with the
 * dispatcher, along with a listener keyed by its concrete type, so events for that type reach
 * OnEvent. Show and Hide each run the overridable visibility step, then the subclass hook, then
 * announce the change on the UI event center.
 */
using Script.Events;
using Script.Module.System;
using Script.Module.UI;
using UgcCore.EventCore;

namespace Script.UILogic.Common
{
    public abstract class CommonPanel : GameUIMono, Script.Interfaces.IEditorKeyboardEventHandler
    {
        public override int GetLayerIndex()
        {
            return (int)UILayerIndex.normal;
        }

        /// <summary>
        /// Only the event names "open" and "close" are handled; a null event or any other name is
        /// ignored.
        /// </summary>
        protected virtual void OnEvent(UICoreEvent coreEvent)
        {
            if (coreEvent == null)
            {
                return;
            }
            switch (coreEvent.GetCurrentEventName())
            {
                case "open":
                    Show();
                    break;
                case "close":
                    Hide();
                    break;
            }
        }
        
        protected override void OnInited()
        {
            base.OnInited();

            // Panels start inactive, so they appear only once Show runs.
            gameObject.SetActive(false);
            UIEventDispatcher.GetInstance().AddListener(GetType(), OnEvent);
            UIEventDispatcher.GetInstance().AddPanel(this);
        }

        public void Show()
        {
            ShowFunction();
            OnShow();

            // Dispatched after OnShow, so listeners see the panel after the subclass setup has
            // run.
            _uiEventCenter.DispatchEvent(new PanelShowHideEvent("show_panel", this));
        }

        protected virtual void ShowFunction()
        {
            gameObject.SetActive(true);
        }

        protected virtual void OnShow()
        {
        }

        public virtual void Hide()
        {
            HideFunction();
            OnHide();

            _uiEventCenter.DispatchEvent(new PanelShowHideEvent("hide_panel", this));
        }

        protected virtual void HideFunction()
        {
            gameObject.SetActive(false);
        }

        protected virtual void OnHide()
        {
        }


        #region Keyboard
        public virtual bool OnKeyDown(string keyString)
        {
	        if (HotKeyModule.IsSystemKeyByAction(HotKeyActionDefine.ClosePanel, keyString))
		        OnKeyClose();
            // Returns true whether or not the key matched the close action.
            return true;
        }

        protected virtual void OnKeyClose()
        {
            Hide();
        }

        public virtual bool OnKeyUp(string keyString)
        {
            return true;
        }
        #endregion
    }
}
