/*
 * Handles a shooter enemy that can be attacked. It hurts the player on contact, and taking damage
 * stops its firing animation and disables the whole object until Respawn turns it back on. Awake
 * subscribes to the child animation frame events and OnDestroy removes the same handlers, so the
 * subscriptions live exactly as long as the object.
 */
using System.Collections.Generic;
using PhysicsProject;
using PhysicsProject.Scripts.Physics;
using Script.Manager.Game;
using Tmp;
using UnityEngine;

public class PhysicsItemGunShooter : PhysicsItemBase
{
    private Renderer renderer;

    private List<GameObject> guns = new List<GameObject>();

    private AnimationFrameEvent _animationFrameEvent;
    private PhysicsGunShooterSettings settings;

    private void Awake()
    {
        renderer = GetComponentInChildren<Renderer>();
        gameObject.layer = LayerMask.NameToLayer("Ignore CapsuleCast");
        _animationFrameEvent = GetComponentInChildren<AnimationFrameEvent>();
        // Marks the shooter as a target that the player's attacks can damage.
        isAttackable = true;
        if (_animationFrameEvent != null)
        {
            _animationFrameEvent.fireEvent += HandleOnAnimationEventFire;
            _animationFrameEvent.stopEvent += HandleOnAnimationEventStop;
        }
    }

    private void OnDestroy()
    {
        if (_animationFrameEvent == null)
            return;
        _animationFrameEvent.fireEvent -= HandleOnAnimationEventFire;
        _animationFrameEvent.stopEvent -= HandleOnAnimationEventStop;
    }

    public void SetConfig(PhysicsGunShooterSettings settings)
    {
        // teamId is copied from the settings when the config is applied.
        this.teamId = settings.teamId;
        this.settings = settings;
    }

    void HandleOnAnimationEventFire()
    {
    }

    void HandleOnAnimationEventStop()
    {
    }

    private void Update()
    {
        if (renderer != null && renderer.isVisible && guns.Count == 0)
        {
            GameManager.GetInstance().GetCurrentState();
        }

        if (guns.Count > 0 && !renderer.isVisible)
        {
            RemoveGuns();
        }
    }

    public override void TakeDamage(float power = 0)
    {
        base.TakeDamage(power);
        RemoveGuns();
        // The firing state is cleared first, while the object and its animator are still active,
        // and only then is the object hidden.
        gameObject.SetActive(false);
    }

    public void Respawn()
    {
        gameObject.SetActive(true);
    }

    public void RemoveGuns()
    {
        // Expects an Animator on this object or a child; turning the "Fire" bool off stops the
        // firing animation.
        GetComponentInChildren<Animator>().SetBool("Fire", false);
        if (_animationFrameEvent != null) _animationFrameEvent.Stop();
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("Player"))
        {
            PlayerController.instance.TakeDamage(transform);
        }
    }
}
