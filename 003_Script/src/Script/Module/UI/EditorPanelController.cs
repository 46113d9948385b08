/*
 * Indexes the canvas's CommonPanel instances by their concrete type and lets callers show, hide or
 * fetch them by type. It listens to the canvas event center: "ui_added" registers panels that load
 * later. "show_panel" and "hide_panel" maintain _showList, whose order is the order panels were
 * most recently shown. Keyboard events go only to the last shown panel, and the return value tells
 * the caller whether the key is still free for the rest of the UI.
 */
using System;
using System.Collections.Generic;
using Script.Events;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using Script.Module.Effects;
using Script.Module.View;
using Script.UILogic.Common;
using Script.UILogic.MainUILogic;
using UgcCore.EventCore;
using UgcCore.EventCore.EventImplements;
using UgcCore.UICore;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Script.Module.UI
{
    public class EditorPanelController : IEditorKeyboardEventHandler
    {
        private UICanvas _uiCanvas;
        private UIEventCenter _uiEventCenter;
        /// <summary>
        /// Keyed by each panel's exact runtime type, so a lookup by T finds a panel only when its
        /// type is exactly T, not a subclass.
        /// </summary>
        private readonly Dictionary<Type, CommonPanel> _commonPanels = new Dictionary<Type, CommonPanel>();
        /// <summary>
        /// Panels currently shown, oldest first; the last element is the topmost panel and receives
        /// key input.
        /// </summary>
        private readonly List<CommonPanel> _showList = new List<CommonPanel>();

        public void Init(UICanvas uiCanvas)
        {
            _uiCanvas = uiCanvas;
            _uiEventCenter = _uiCanvas.GetUiEventCenter();
            // Listeners go in before InitList, so panels loaded later are still picked up through
            // OnUIAdded.
            _uiEventCenter.AddEventListener("ui_added",OnUIAdded);
            _uiEventCenter.AddEventListener("show_panel",OnShow);
            _uiEventCenter.AddEventListener("hide_panel",OnHide);
            InitList();
        }

        private void InitList()
        {
            foreach (var ui in _uiCanvas.GetUiList())
            {
                CommonPanel commonPanel = ui as CommonPanel;
                if(commonPanel == null) continue;
                _commonPanels.Add(commonPanel.GetType(),commonPanel);
            }
        }

        public T GetPanel<T>() where T:CommonPanel
        {
            // A missing type leaves panel null, and casting null to T returns null rather than
            // throwing.
            _commonPanels.TryGetValue(typeof(T), out CommonPanel panel);
            return (T)panel;
        }

        private void OnHide(CoreEvent coreEvent)
        {
            PanelShowHideEvent showHideEvent = coreEvent as PanelShowHideEvent;
            // Hiding a panel that was never recorded as shown is ignored.
            if(!_showList.Contains(showHideEvent.TargetPanel)) return;
            _showList.Remove(showHideEvent.TargetPanel);
        }

        private void OnShow(CoreEvent coreEvent)
        {
            PanelShowHideEvent showHideEvent = coreEvent as PanelShowHideEvent;
            // Re-showing a panel that is already visible moves it to the end, so it becomes the
            // keyboard target again.
            if (_showList.Contains(showHideEvent.TargetPanel))
            {
                _showList.Remove(showHideEvent.TargetPanel);
                _showList.Add(showHideEvent.TargetPanel);
                return;
            }
            _showList.Add(showHideEvent.TargetPanel);
        }

        private void OnUIAdded(CoreEvent coreEvent)
        {
            CommonPanel commonPanel = (coreEvent as UIAddedEvent).UiMonoBehaviour as CommonPanel;
            // Events whose UI element is not a CommonPanel are skipped.
            if(!commonPanel) return;
            _commonPanels.Add(commonPanel.GetType(),commonPanel);
        }

        public T ShowPanel<T>() where T : CommonPanel
        {
            // Returns null without showing anything when no panel of type T has been registered.
            if (!_commonPanels.TryGetValue(typeof(T), out CommonPanel panel)) return null;
            panel.Show();
            // Moving the transform to the last sibling renders the panel above its siblings on the
            // canvas.
            panel.transform.SetAsLastSibling();
            return (T)panel;
        }

        public void HidePanel<T>() where T : CommonPanel
        {
            if (_commonPanels.TryGetValue(typeof(T), out CommonPanel panel))
            {
                panel.Hide();
            }
        }

        public bool OnKeyDown(string keyString)
        {
            // True means no panel is open and the key was not consumed; false means the top panel
            // took it, and UIModule then stops passing it on.
            if (_showList.Count == 0) return true;
            _showList[_showList.Count - 1].OnKeyDown(keyString);
            return false;
        }

        public bool OnKeyUp(string keyString)
        {
            if (_showList.Count == 0) return true;
            _showList[_showList.Count - 1].OnKeyUp(keyString);
            return false;
        }

        public bool HasPanelShown()
        {
            return _showList.Count != 0;
        }
    }
}
