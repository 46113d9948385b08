using System;
using Script.Module.Object.ObjectData;
using UnityEngine;

/// <summary>
/// Spring pad on the Spring layer. The player finds it with its own overlap checks and calls
/// Bounce; a normal spring throws the player up and an inverse one pushes it down, each to
/// bounceDist. It only acts while enabled, which its owner keeps off during editing.
/// </summary>
public class PhysicsItemSpring : PhysicsItemBase
{
    public BoxCollider boxCollider;
    public PhysicsSpringSettings physicsSpringSettings;
    public Action onCollided;

    private SuperSpringData superSpringData;

    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Spring");
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
    }

    public override void Init(UgcCore.ObjectCore.Logic.CoreObject coreObject)
    {
        base.Init(coreObject);
        physicsSpringSettings = _coreObject.GetConfigData<PhysicsSpringSettings>();
    }

    /// <summary>
    /// A super spring throws the player to the height set in its edit panel, read at each bounce
    /// so an edit applies at once.
    /// </summary>
    public void SetSuperSpringData(SuperSpringData superSpringData)
    {
        this.superSpringData = superSpringData;
        physicsSpringSettings.isSuperSpring = true;
    }

    private float BounceDist
    {
        get { return superSpringData != null ? superSpringData.bounceHeight : physicsSpringSettings.bounceDist; }
    }

    public void Bounce(PlayerController player)
    {
        if (!enabled)
        {
            return;
        }

        if (physicsSpringSettings.isInverse)
        {
            // Same speed as a jump of bounceDist, v = sqrt(2·g·h), pointing down.
            player.GetComponent<Rigidbody>().velocity =
                new Vector3(0f, -Mathf.Sqrt(-2f * Physics.gravity.y * BounceDist), 0f);
        }
        else
        {
            player.Jump(BounceDist);
        }

        player.InvokeOnStartJumping(true);
        if (physicsSpringSettings.isSuperSpring)
        {
            player.onSuperSpringJump?.Invoke();
        }
        else if (physicsSpringSettings.isBiggerSpring)
        {
            player.onBigSpringJump?.Invoke();
        }
        else
        {
            player.onSmallSpringJump?.Invoke();
        }

        onCollided?.Invoke();
    }
}
