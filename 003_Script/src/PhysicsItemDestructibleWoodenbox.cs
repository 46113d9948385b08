/*
 * Destructible Ground-layer box. Damage destroys it at once, while ScheduleToDestruct destroys it
 * after span seconds, and either path turns the collider off and raises onDestruct. An optional
 * clip moves the box relative to a start position. OnEnterPlayState and OnEnterEditState both
 * reset the renderer, pending calls and the destruct flag, with the collider on in play and off in
 * edit.
 */
using System;
using Script.Config.ConfigData;
using UgcCore.CameraCore;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

public class PhysicsItemDestructibleWoodenbox : PhysicsItemBase
{
    public PhysicsDestructibleWoodenboxSettings settings;
    public BoxCollider boxCollider;
    public Action onDestruct;

    private bool isDestructStarted;
    private Vector3 startPosition;
    private Animation animation;

    public float blockSpan => settings.span;

    void Awake()
    {
        boxCollider = gameObject.AddComponent<BoxCollider>();
        gameObject.layer = LayerMask.NameToLayer("Ground");
        isDamageable = true;
    }

    public override void Init(CoreObject coreObject)
    {
        base.Init(coreObject);
        settings = _coreObject.GetConfigData<PhysicsDestructibleWoodenboxSettings>();
        startPosition = transform.position;
        teamId = settings.teamId;
        
        if (settings.animationClip != null)
        {
            animation = gameObject.AddComponent<Animation>();
            animation.AddClip(settings.animationClip, settings.animationClip.name);
        }
    }

    public void SetStartPosition(Vector3 position)
    {
        startPosition = position;
    }

    /// <summary>
    /// LateUpdate runs after the animation has written the position for the frame, so adding
    /// startPosition turns the clip's positions into offsets from the placed point.
    /// </summary>
    void LateUpdate()
    {
        if (animation == null || !animation.isPlaying)
            return;

        transform.position += startPosition;
    }

    public void OnEnterPlayState()
    {
        if (animation != null)
        {
            // Stopping before Play restarts the clip from its beginning on every entry to play
            // state.
            animation.Stop();
            animation.Play(settings.animationClip.name);
        }

        // Only the first renderer found, including inactive ones, is shown again.
        GetComponentInChildren<Renderer>(true).enabled = true;
        CancelInvoke();
        boxCollider.enabled = true;
        isDestructStarted = false;
    }

    public void OnEnterEditState()
    {
        if (animation != null)
        {
            animation.Stop();
            if (startPosition != Vector3.zero)
            {
                transform.position = startPosition;
            }
        }

        GetComponentInChildren<Renderer>(true).enabled = true;
        CancelInvoke();
        boxCollider.enabled = false;
        isDestructStarted = false;
    }

    public void ScheduleToDestruct()
    {
        // The flag keeps repeated calls from queueing more than one delayed Destruct; only the
        // play, edit and Reset paths clear it.
        if (!isDestructStarted)
        {
            isDestructStarted = true;

            if (blockSpan > 0)
            {
                Invoke(nameof(Destruct), blockSpan);
            }
            else
            {
                Destruct();
            }
        }
    }

    public void Destruct()
    {
        // An already disabled collider marks the box as destroyed, so onDestruct fires once per
        // reset even when both damage and a timed call arrive.
        if (boxCollider.enabled)
        {
            boxCollider.enabled = false;
            onDestruct?.Invoke();
        }
    }

    public override void TakeDamage(float power = 0)
    {
        base.TakeDamage(power);
        // Cancels a pending timed destruct so the damage takes effect now.
        CancelInvoke();
        Destruct();
    }

    [Obsolete("Legacy")]
    void OnEnable()
    {
        Reset();
    }

    [Obsolete("Legacy")]
    void OnDisable()
    {
        boxCollider.enabled = false;
        CancelInvoke();
    }

    [Obsolete("Legacy")]
    public void Reset()
    {
        CancelInvoke();
        boxCollider.enabled = true;
        gameObject.SetActive(true);
        isDestructStarted = false;
    }
}
