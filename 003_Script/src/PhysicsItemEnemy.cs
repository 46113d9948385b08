/*
 * Damageable enemy the player can kill in two ways. Landing on top bounces the player and kills it
 * at once. TakeDamage kills it, moves it 5 units along negative z and, after startDelay, sends it
 * along a random path with spin until its renderer leaves view, when it is parked far away. Any
 * other contact damages the player. OnDisable and RestoreToPlay stop the death motion and put it
 * back at originPosition when one was set.
 */
using System;
using PhysicsProject;
using UgcCore.CameraCore;
using UnityEngine;
using Random = UnityEngine.Random;

public class PhysicsItemEnemy : PhysicsAnimatableItem
{
    float bounceDist;
    private Vector3 originPosition;
    private PhysicsRotate physicsRotate;
    private new Renderer renderer;

    public PhysicsEnemySettings physicsEnemySettings;
    public BoxCollider boxCollider;
    public Action onMeleeToDeath;
    public Action onStampToDeath;

    private float movementSpeed;
    private Vector3 movementDirection;
    private bool isDeathAnimationPlaying;

    void Awake()
    {
        boxCollider = gameObject.AddComponent<BoxCollider>();
        gameObject.layer = LayerMask.NameToLayer("Ignore CapsuleCast");
        isDamageable = true;
        // The spin component goes on the child named Body, so that child must exist; it stays
        // disabled until the death animation starts.
        physicsRotate = transform.Find("Body").gameObject.AddComponent<PhysicsRotateSelf>();
        physicsRotate.direction = RotateDirection.Right;
        physicsRotate.enabled = false;
    }

    public override void Init(UgcCore.ObjectCore.Logic.CoreObject coreObject)
    {
        base.Init(coreObject);
        physicsEnemySettings = _coreObject.GetConfigData<PhysicsEnemySettings>();
        bounceDist = physicsEnemySettings.bounceDist;
        renderer = gameObject.GetComponentInChildren<Renderer>();
        teamId = physicsEnemySettings.teamId;

        if (physicsEnemySettings.animationClip != null)
        {
            // The trigger choice is only read when a clip exists; without a clip, no animation
            // trigger is made.
            useAnimationTrigger = physicsEnemySettings.useAnimationTrigger;
            SetAnimationClip(physicsEnemySettings.animationClip);
            if (useAnimationTrigger)
            {
                // The extra trigger plays the clip when any collider enters, with no tag check.
                CreateTriggerGameObject(physicsEnemySettings.animTriggerCenter, physicsEnemySettings.animTriggerSize, true).onTriggerEnter += other => { PlayAnimation(); };
            }
        }
    }

    public override void HandleOnEnterPlayState()
    {
        base.HandleOnEnterPlayState();
        if (animationClip != null && !physicsEnemySettings.useAnimationTrigger)
        {
            PlayAnimation();
        }
    }

    public void SetOriginPosition(Vector3 pos)
    {
        originPosition = pos;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("Player"))
        {
            // A dot above 0.707 means the player's center is within about 45 degrees of straight
            // up, which counts as a stomp.
            if (Vector3.Dot((collision.collider.transform.position - transform.position).normalized, Vector3.up) > 0.707f)
            {
                // The player leaves any slide and bounces by bounceDist, jump listeners are
                // notified and the aerial attack state is cleared, and only then does the enemy
                // die and the stomp callback run.
                PlayerController.instance.EndSlide();
                PlayerController.instance.Jump(bounceDist);
                PlayerController.instance.InvokeOnStartJumping(false);
                PlayerController.instance.ResetAttackingStayOnAirState();
                Die();
                onStampToDeath?.Invoke();
            }
            else
            {
                PlayerController.instance.TakeDamage(transform);
            }
        }
    }

    public override void TakeDamage(float power = 0)
    {
        base.TakeDamage(power);
        Die();
        onMeleeToDeath?.Invoke();
        
        var pos = transform.position;
        pos.z -= 5;
        transform.position = pos;
        
        // StartDeathAnimation runs startDelay seconds later; CancelInvoke in OnDisable or
        // RestoreToPlay drops it if the enemy is reset first.
        Invoke(nameof(StartDeathAnimation), physicsEnemySettings.startDelay);
    }

    public override void Die()
    {
        base.Die();
        boxCollider.enabled = false;
        if (animationClip != null)
        {
            StopAnimation();
        }
    }

    void StartDeathAnimation()
    {
        physicsRotate.enabled = true;
        isDeathAnimationPlaying = true;
        // Speed and spin are picked within the config ranges. The direction heads right with a y
        // between -1 and 1, except in free mode, where x takes the value from
        // GetFreeModePlayerDirection.
        movementSpeed = Random.Range(physicsEnemySettings.minMovementSpeed, physicsEnemySettings.maxMovementSpeed);
        physicsRotate.speed = Random.Range(physicsEnemySettings.minRotationSpeed, physicsEnemySettings.maxRotationSpeed);
        movementDirection = new Vector3(1, Random.Range(-1f, 1f), 0);

        if (PlayerController.instance.IsFreeMode())
        {
            movementDirection.x = PlayerController.instance.GetFreeModePlayerDirection();
        }
    }

    void Update()
    {
        if (isDeathAnimationPlaying)
        {
            // The direction is not normalized, so a y of 1 moves the body about 1.41 times
            // movementSpeed.
            transform.position += movementDirection * movementSpeed * Time.deltaTime;

            // With no renderer found, the body keeps moving until it is disabled.
            if (renderer != null && !renderer.isVisible)
            {
                isDeathAnimationPlaying = false;
                // Parks the body far to the left once it is out of view, which ends the motion.
                transform.position = new Vector3(-10000f, 0, 0);
            }
        }
    }

    void OnDisable()
    {
        isDeathAnimationPlaying = false;
        CancelInvoke();
        boxCollider.enabled = false;

        if (physicsRotate != null)
        {
            physicsRotate.enabled = false;
        }

        // A zero originPosition counts as unset, leaving position and body rotation untouched.
        if (originPosition != Vector3.zero)
        {
            transform.position = originPosition;

            if (physicsRotate != null)
            {
                physicsRotate.transform.rotation = Quaternion.identity;
            }
        }
    }

    void OnEnable()
    {
        boxCollider.enabled = true;
    }

    /// <summary>
    /// Matches the reset in OnDisable but turns the collider back on, so the enemy is live again
    /// without being re-enabled.
    /// </summary>
    public void RestoreToPlay()
    {
        isDeathAnimationPlaying = false;
        CancelInvoke();
        boxCollider.enabled = true;
        physicsRotate.enabled = false;

        if (originPosition != Vector3.zero)
        {
            transform.position = originPosition;
            physicsRotate.transform.rotation = Quaternion.identity;
        }
    }
}
