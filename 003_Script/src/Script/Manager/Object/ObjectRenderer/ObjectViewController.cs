/*
 * Forwards Unity's became-visible and became-invisible callbacks as an event carrying true or
 * false, and drops all subscribers on destroy.
 */
using System;
using UnityEngine;

namespace Script.Manager.Object.ObjectRenderer
{
    public class ObjectViewController : MonoBehaviour
    {
        public event Action<bool> OnVisibleEvent;
        private void OnBecameVisible()
        {
            OnVisibleEvent?.Invoke(true);
        }

        private void OnBecameInvisible()
        {
            OnVisibleEvent?.Invoke(false);
        }

        private void OnDestroy()
        {
            OnVisibleEvent = null;
        }
    }
}
