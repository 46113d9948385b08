using System;
using UnityEngine;

/// <summary>
/// A trigger box that forwards the colliders entering and leaving it to whoever owns it.
/// </summary>
public class PhysicsTriggerHandler : MonoBehaviour
{
    public BoxCollider boxCollider;
    public Action<Collider> onTriggerEnter;
    public Action<Collider> onTriggerExit;

    void Awake()
    {
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
    }

    void OnTriggerEnter(Collider other)
    {
        onTriggerEnter?.Invoke(other);
    }

    void OnTriggerExit(Collider other)
    {
        onTriggerExit?.Invoke(other);
    }
}
