using System;
using UnityEngine;

/// <summary>
/// Pickup trigger. The player entering it while this component is enabled collects it once;
/// onGetReward then receives the pickup, and its owner disables it until play restarts.
/// </summary>
public class PhysicsReward : PhysicsItemBase
{
    public BoxCollider boxCollider;
    public Action<PhysicsReward> onGetReward;

    void Awake()
    {
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
    }

    void OnTriggerEnter(Collider other)
    {
        // Unity also sends trigger messages to disabled components, so the flag is checked here.
        if (!enabled)
        {
            return;
        }

        if (other.CompareTag("Player"))
        {
            onGetReward?.Invoke(this);
        }
    }

    /// <summary>
    /// Makes the pickup collectable again from the start of a replay: its trigger box is switched
    /// back on, whatever hid it before.
    /// </summary>
    public void RestoreToPlay()
    {
        boxCollider.enabled = true;
    }
}
