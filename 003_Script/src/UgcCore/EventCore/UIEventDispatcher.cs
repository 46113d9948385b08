/*
 * Provides one shared instance that routes UI events to listeners by event type and keeps
 * registries of panels and main UIs by their runtime type, so callers can fetch them generically.
 * Listeners for one type are combined into a single multicast delegate. Dispatch looks up the type
 * that GetEventType returns and calls that delegate, and does nothing when no delegate is
 * registered. OnlyOpen hides and records every active main UI that is not a T. ResetShow
 * reactivates only what the latest OnlyOpen recorded.
 */
using System;
using System.Collections.Generic;
using Script.UILogic.Common;
using Script.UILogic.MainUILogic;
using UnityEngine.SceneManagement;

namespace UgcCore.EventCore
{
    public class UIEventDispatcher
    {
        /// <summary>
        /// Set on the first GetInstance call and reused after that.
        /// </summary>
        private static UIEventDispatcher uiEventDispatcher;

        /// <summary>
        /// Each key holds one multicast delegate that combines all listeners for that event type.
        /// </summary>
        private readonly Dictionary<Type, Action<UICoreEvent>> manager =
            new Dictionary<Type, Action<UICoreEvent>>();
        
        /// <summary>
        /// Keyed by the panel's exact runtime type, so at most one panel per type is kept, and
        /// GetPanel&lt;T&gt; finds only panels whose concrete type is T.
        /// </summary>
        private readonly Dictionary<Type, CommonPanel> panelManager =
            new Dictionary<Type, CommonPanel>();
        
        private readonly Dictionary<Type, MainUI> mainUIManager =
            new Dictionary<Type, MainUI>();


        private UIEventDispatcher()
        {
        }

        public static UIEventDispatcher GetInstance()
        {
            if (uiEventDispatcher == null) uiEventDispatcher = new UIEventDispatcher();

            return uiEventDispatcher;
        }

        /// <summary>
        /// 添加监听
        /// </summary>
        /// <param name="type">监听的类型</param>
        /// <param name="listener">回调</param>
        public virtual void AddListener(Type type, Action<UICoreEvent> listener)
        {
            if (listener == null || type == null) return;
            // Registering the same listener twice makes it run twice on each dispatch.
            if (!manager.ContainsKey(type))
                manager.Add(type, listener);
            else
                manager[type] += listener;
        }

        /// <summary>
        /// 移除监听
        /// </summary>
        /// <param name="type">移除的类型</param>
        public virtual void RemoveListener(Type type, Action<UICoreEvent> listener = null)
        {
            // A null listener clears every listener for the type at once.
            if (listener == null)
            {
                if (manager.ContainsKey(type)) manager.Remove(type);
            }
            else
            {
                if (manager.ContainsKey(type))
                {
                    manager[type] -= listener;
                    // When the last delegate is removed the value becomes null, and Dispatch would
                    // then call null. Dropping the entry lets Dispatch return early instead.
                    if (manager[type] == null || manager[type].GetInvocationList().Length == 0) manager.Remove(type);
                }
            }
        }

        /// <summary>
        /// 发送事件
        /// </summary>
        /// <param name="event">事件</param>
        public virtual void Dispatch(UICoreEvent @event)
        {
            // The lookup uses GetEventType(), not the event's runtime type, so it must match the
            // Type given to AddListener.
            if (!manager.TryGetValue(@event.GetEventType(), out var action))
                return;

            action(@event);
        }
        
        public virtual void AddPanel(CommonPanel panel)
        {
            // A second object of the same type is ignored, and the first one stays registered.
            if (!panelManager.ContainsKey(panel.GetType()))
            {
                panelManager.Add(panel.GetType(), panel);
            }
        }
        
        public virtual T GetPanel<T>() where T: CommonPanel
        {
            if (panelManager.TryGetValue(typeof(T), out var panel))
            {
                return panel as T;
            }

            return null;
        }

        public virtual void AddMainUI(MainUI mainUI)
        {
            if (!mainUIManager.ContainsKey(mainUI.GetType()))
            {
                mainUIManager.Add(mainUI.GetType(), mainUI);
            }
        }
        
        public virtual T GetMainUI<T>() where T: MainUI
        {
            if (mainUIManager.TryGetValue(typeof(T), out var mainUI))
            {
                return mainUI as T;
            }

            return null;
        }

        //TMP 临时
        private List<MainUI> hiddenMainUIs = new List<MainUI>();
        public virtual void ResetShow()
        {
            foreach (var mainUI in hiddenMainUIs)
            {
                mainUI.gameObject.SetActive(true);
            }
        }

        public virtual void OnlyOpen<T>() where T : MainUI
        {
            // Clearing drops the UIs hidden by an earlier call. Those still inactive fail the
            // activeSelf check below and are not recorded again, so ResetShow will not restore
            // them.
            hiddenMainUIs.Clear();
            foreach (var mainUI in mainUIManager.Values)
            {
                // T and its subclasses stay visible, and already inactive objects are left
                // untouched.
                if (mainUI as T == null && mainUI.gameObject.activeSelf)
                {
                    hiddenMainUIs.Add(mainUI);
                    mainUI.gameObject.SetActive(false);
                }
            }
        }
    }
}
