/*
 * A Ground-layer, damageable stone whose collider is turned off by Destruct, which then raises
 * onDestruct. Damage destructs it at once, while scheduling destructs it after blockSpan seconds.
 * Settings, including the team, come from SetSettings, and enabling the object cancels any pending
 * destruction.
 */
using System;
using UnityEngine;

public class PhysicsItemBreakableStone : PhysicsItemBase
{
    public BoxCollider boxCollider;
    public Action onDestruct;
    
    private PhysicsBreakableStoneSettings physicsBreakableStoneSettings;

    /// <summary>
    /// A slowdownRate of zero or less counts as blockable.
    /// </summary>
    public bool isBlockable => slowdownRate <= 0f;

    public float slowdownRate => physicsBreakableStoneSettings.slowdownRate;

    public float blockSpan => physicsBreakableStoneSettings.blockSpan;

    void Awake()
    {
        boxCollider = gameObject.AddComponent<BoxCollider>();
        gameObject.layer = LayerMask.NameToLayer("Ground");
        isDamageable = true;
    }

    public void SetSettings(PhysicsBreakableStoneSettings settings)
    {
        physicsBreakableStoneSettings = settings;
        teamId = settings.teamId;
    }

    public void OnEnable()
    {
        Reset();
    }

    public void Reset()
    {
        boxCollider.enabled = true;
        gameObject.SetActive(true);
        // Drops a delayed Destruct still queued by ScheduleToDestruct.
        CancelInvoke();
    }

    void OnDisable()
    {
        boxCollider.enabled = false;
        CancelInvoke();
    }

    public void Destruct()
    {
        boxCollider.enabled = false;
        onDestruct?.Invoke();
    }

    public void ScheduleToDestruct()
    {
        // A blockSpan of zero or less destructs at once; otherwise Invoke delays the call, and
        // OnDisable or Reset cancel it.
        if (blockSpan > 0)
        {
            Invoke(nameof(Destruct), blockSpan);
        }
        else
        {
            Destruct();
        }
    }
    
    public override void TakeDamage(float power = 0)
    {
        base.TakeDamage(power);
        Destruct();
    }
}
