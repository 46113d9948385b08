/*
 * Gathers the MainUI widgets of a canvas and forwards keyboard events to them. Init takes the
 * canvas's current UI list and listens for "ui_added" to append widgets created later. OnKeyDown
 * and OnKeyUp walk the list in insertion order and skip inactive or disabled widgets. They stop at
 * the first widget that returns false and return false themselves; otherwise they return true.
 */
using System.Collections.Generic;
using Script.Interfaces;
using Script.Manager.Game;
using UgcCore.EventCore;
using UgcCore.EventCore.EventImplements;
using UgcCore.UICore;
using UnityEngine;

namespace Script.UILogic.MainUILogic
{
    public class MainUIController : IEditorKeyboardEventHandler
    {
        private UIEventCenter _uiEventCenter;
        private List<MainUI> _uiList;
        private UICanvas _uiCanvas;

        /// <summary>
        /// Must run before any key event, since _uiList is null until then.
        /// </summary>
        public void Init(UICanvas uiCanvas)
        {
            _uiCanvas = uiCanvas;
            _uiList = new List<MainUI>();
            _uiEventCenter = uiCanvas.GetUiEventCenter();
            _uiEventCenter.AddEventListener("ui_added", OnUIAdded);
            InitList();
        }

        private void OnUIAdded(CoreEvent coreEvent)
        {
            UIAddedEvent uiAddedEvent = coreEvent as UIAddedEvent;
            MainUI mainUI = uiAddedEvent.UiMonoBehaviour as MainUI;
            // Non-MainUI widgets are ignored. Unity's bool conversion also skips a destroyed
            // MainUI.
            if (mainUI)
            {
                _uiList.Add(mainUI);
            }
        }

        private void InitList()
        {
            foreach (UIMonoBehaviour uiMonoBehaviour in _uiCanvas.GetUiList())
            {
                MainUI mainUI = uiMonoBehaviour as MainUI;
                if (mainUI != null)
                {
                    _uiList.Add(mainUI);
                }
            }
        }

        public bool OnKeyDown(string key)
        {
            foreach (MainUI mainUI in _uiList)
            {
                // A widget that is inactive or disabled is skipped, so its hotkeys do nothing.
                if (mainUI.isActiveAndEnabled)
                {
                    // For example, EditorRunBtn returns false after handling its hotkey, so no
                    // widget later in the list sees that key.
                    if (mainUI.OnKeyDown(key) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool OnKeyUp(string key)
        {
            foreach (MainUI mainUI in _uiList)
            {
                if (mainUI.isActiveAndEnabled)
                {
                    if (mainUI.OnKeyUp(key) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
