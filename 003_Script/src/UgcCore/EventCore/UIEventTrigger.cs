using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UgcCore.EventCore
{
    /// <summary>
    /// Pointer events of one UI object as plain delegates; each handler receives the object.
    /// </summary>
    public class UIEventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public Action<GameObject> onClick;
        public Action<GameObject> onDown;
        public Action<GameObject> onUp;
        public Action<GameObject> onExit;

        /// <summary>
        /// The object's trigger, added on first use, so every call for one object returns the same
        /// trigger.
        /// </summary>
        public static UIEventTrigger Get(GameObject go)
        {
            UIEventTrigger trigger = go.GetComponent<UIEventTrigger>();
            if (trigger == null)
            {
                trigger = go.AddComponent<UIEventTrigger>();
            }

            return trigger;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClick?.Invoke(gameObject);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            onDown?.Invoke(gameObject);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            onUp?.Invoke(gameObject);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            onExit?.Invoke(gameObject);
        }
    }
}
