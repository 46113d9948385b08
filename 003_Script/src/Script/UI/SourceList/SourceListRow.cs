/*
 * Attaches a click handler to the row's own GameObject at Start and forwards each click to
 * ItemClickEvent subscribers, passing the row itself.
 */
using UgcCore.EventCore;
using UnityEngine;

namespace Script.UI.SourceList
{
    public class SourceListRow : MonoBehaviour
    {
        public event System.Action<GameObject> ItemClickEvent;

        private void Start()
        {
            UIEventTrigger.Get(gameObject).onClick += OnClick;
        }

        private void OnClick(GameObject obj)
        {
            ItemClickEvent?.Invoke(gameObject);
            Debug.Log("SourceListRow OnClick!");
        }
    }
}
