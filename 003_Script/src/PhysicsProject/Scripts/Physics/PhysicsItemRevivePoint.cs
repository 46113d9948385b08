/*
 * Raises TriggerEvent whenever a collider tagged Player enters this trigger, and drops all
 * subscribers when the object is destroyed.
 */
using System;
using UnityEngine;

namespace PhysicsProject.Scripts.Physics
{
    /// <summary>
    /// 复活点
    /// </summary>
    public class PhysicsItemRevivePoint : MonoBehaviour
    {
        public event Action TriggerEvent;

        private void OnTriggerEnter(Collider collision)
        {
            if (!collision.tag.Equals("Player"))
            {
                return;
            }
            
            TriggerEvent?.Invoke();
        }

        private void OnDestroy()
        {
            TriggerEvent = null;
        }
    }
}
