/*
 * Solid hazard block that damages the player on contact, except when the player lands on top while
 * a Spring-layer object sits just above it. An optional config clip plays from a saved start
 * position on entering play state, and is stopped and put back on entering edit state. The
 * collider is enabled only while the block is visible.
 */
using UgcCore.ObjectCore.Logic;
using UnityEngine;

public class PhysicsItemDamager : PhysicsItemBase
{
    public float damagePower;
    public BoxCollider boxCollider;
    readonly RaycastHit[] buffer = new RaycastHit[1];
    private Vector3 startPosition;
    private Animation animation;
    private PhysicsDamagerSettings settings;

    void Awake()
    {
        boxCollider = gameObject.AddComponent<BoxCollider>();
        gameObject.layer = LayerMask.NameToLayer("Ignore CapsuleCast");
    }

    public override void Init(CoreObject coreObject)
    {
        base.Init(coreObject);
        // The start position defaults to where the block was placed; SetStartPosition can override
        // it.
        startPosition = transform.position;
        settings = _coreObject.GetConfigData<PhysicsDamagerSettings>();
        if (settings != null && settings.animationClip != null)
        {
            animation = gameObject.AddComponent<Animation>();
            animation.AddClip(settings.animationClip, settings.animationClip.name);
        }
    }

    public void SetStartPosition(Vector3 position)
    {
        startPosition = position;
    }

    public void OnEnterPlayState()
    {
        if (animation != null)
        {
            if (animation.isPlaying)
            {
                animation.Stop();
                // Restarting a running clip first snaps the block back to the start, so the clip
                // begins from the same place.
                transform.position = startPosition;
            }
            animation.Play(settings.animationClip.name);
        }
    }

    public void OnEnterEditState()
    {
        if (animation != null)
        {
            animation.Stop();
            // A zero start position is treated as unset and leaves the object where it is.
            if (startPosition != Vector3.zero)
            {
                transform.position = startPosition;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("Player"))
        {
            // A dot above 0.707 means the player's center lies within about 45 degrees of straight
            // up from this block's center.
            var isHitPlayerFeet = Vector3.Dot((collision.collider.transform.position - transform.position).normalized, Vector3.up) > 0.707f;
            // Casts one unit up against only the Spring layer; a one-slot buffer is enough because
            // only whether anything was hit is used.
            var isOtherSpringAbove = Physics.RaycastNonAlloc(transform.position, Vector3.up, buffer, 1f, 1 << LayerMask.NameToLayer("Spring")) > 0;

            if (isHitPlayerFeet && isOtherSpringAbove)
            {
                return;
            }

            PlayerController.instance.TakeDamage(transform);
        }
    }

    /// <summary>
    /// Unity calls these as the renderer enters or leaves any camera's view.
    /// </summary>
    public void OnBecameVisible()
    {
        boxCollider.enabled = true;
    }

    public void OnBecameInvisible()
    {
        boxCollider.enabled = false;
    }
}
