/*
 * Runs a platform that, once activated, waits moveDelay and then slides along moveDirection each
 * fixed step until it is more than moveDist from its start point. Activation comes from the player
 * entering the separate activation area, or from a player collision in step mode. isTriggered
 * allows one activation per enable, and isActive is true only while the slide runs. Only platforms
 * with a positive moveSpeed get the kinematic body and activation area, and OnDisable stops
 * everything and returns the platform to its start.
 */
using System.Collections;
using PhysicsProject;
using UnityEngine;
using UnityEngine.Serialization;

public class PhysicsItemPlatform : PhysicsItemBase
{
    public PhysicsPlatformSettings physicsPlatformSettings;
    public BoxCollider boxCollider;
    /// <summary>
    /// Public flag that is true only between the end of the delay and the end of the slide or a
    /// stop.
    /// </summary>
    public bool isActive;
    public System.Action onCollided;

    private Vector3 startPoint;
    private Vector3 moveDirection => physicsPlatformSettings.moveDirection;
    private float moveSpeed => physicsPlatformSettings.moveSpeed;
    private float moveDist => physicsPlatformSettings.moveDist;
    private float moveDelay => physicsPlatformSettings.moveDelay;
    private bool isTriggered;
    private Coroutine coroutine;
    private Rigidbody rb;

    /// <summary>
    /// Speeds of zero or less mean a static platform; the giant rock uses the same test to decide
    /// which platforms to ignore.
    /// </summary>
    public bool isMoveable => moveSpeed > 0;

    void Awake()
    {
        boxCollider = gameObject.AddComponent<BoxCollider>();
        gameObject.layer = LayerMask.NameToLayer("Ground");
        // Records the spawn position as the slide origin and the reset point; UpdateStartPosition
        // can re-anchor it later.
        UpdateStartPosition();
    }

    public override void Init(UgcCore.ObjectCore.Logic.CoreObject coreObject)
    {
        base.Init(coreObject);
        UpdateSetting();
        if (isMoveable)
        {
            // An existing Rigidbody is reused. Making it kinematic means the scripted moves are
            // not fought by physics.
            rb = gameObject.GetComponent<Rigidbody>();
            if (rb == null)
            {
                rb = gameObject.AddComponent<Rigidbody>();
            }

            rb.isKinematic = true;
            CreateTriggerGameObject();
            physicsTriggerHandler.onTriggerEnter = OnWithinTriggerEnter;
            physicsTriggerHandler.boxCollider.center = physicsPlatformSettings.center;
            physicsTriggerHandler.boxCollider.size = physicsPlatformSettings.size;
        }
    }

    public void UpdateSetting()
    {
        // Needs _coreObject, so this only works after base.Init has run.
        physicsPlatformSettings = _coreObject.GetConfigData<PhysicsPlatformSettings>();
    }

    private void OnEnable()
    {
        boxCollider.enabled = true;
        // Each enable starts with the main collider as a trigger.
        boxCollider.isTrigger = true;
        isActive = false;
        StopMove();
        isTriggered = false;
        if (triggerObject != null)
        {
            triggerObject.SetActive(true);
            triggerObject.transform.position = transform.position;
            triggerObject.transform.rotation = transform.rotation;
        }
    }

    private void OnDisable()
    {
        // Also cancels a Prepare still waiting out its delay, which StopMove alone would not stop.
        StopAllCoroutines();
        boxCollider.enabled = false;
        boxCollider.isTrigger = true;
        isActive = false;
        StopMove();
        isTriggered = false;
        // Returns to the spawn point so the next enable starts the slide again from the start.
        transform.position = startPoint;
        if (triggerObject != null)
        {
            triggerObject.SetActive(false);
        }
    }

    private void OnWithinTriggerEnter(Collider other)
    {
        // In step mode the activation area does nothing, and only an actual collision with the
        // player activates the platform.
        if (other.CompareTag("Player") && !physicsPlatformSettings.isStepMode)
        {
            Activate();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("Player"))
        {
            onCollided?.Invoke();
            if (physicsPlatformSettings.isStepMode)
            {
                Activate();
            }
        }
    }

    private void OnCollisionExit(Collision collision)
    {
        if (collision.collider.CompareTag("Player"))
        {
            // When the player leaves, the collider goes back to being a trigger.
            boxCollider.isTrigger = true;
        }
    }

    public void Activate()
    {
        // Repeated calls after the first are ignored until OnEnable or OnDisable clears
        // isTriggered.
        if (!isTriggered)
        {
            isTriggered = true;
            StartCoroutine(Prepare());
        }
    }

    private IEnumerator Prepare()
    {
        // A static platform still uses up its trigger but never starts moving.
        if (!isMoveable)
        {
            yield break;
        }

        yield return new WaitForSeconds(moveDelay);
        isActive = true;
        if (coroutine == null)
        {
            coroutine = StartCoroutine(FixedUpdateCoroutine());
        }
    }

    private void OnDrawGizmos()
    {
        if (physicsPlatformSettings == null || !IsTestScene)
            return;

        var color = Color.red;
        color.a = 0.333f;
        Gizmos.color = color;
        Gizmos.DrawCube(transform.position + physicsPlatformSettings.center, physicsPlatformSettings.size);
    }


    private IEnumerator FixedUpdateCoroutine()
    {
        var waitForFixedUpdate = new WaitForFixedUpdate();
        while (true)
        {
            // Speed per second is moveSpeed times the length of moveDirection. Example: direction
            // (1,0,0), speed 4 and a fixed step of 0.02 give 0.08 per step. With a moveDist of 2,
            // the slide stops on the 26th step, at 2.08.
            var velocity = moveDirection * moveSpeed;
            transform.position += velocity * Time.fixedDeltaTime;
            if ((transform.position - startPoint).sqrMagnitude > moveDist * moveDist)
            {
                break;
            }

            yield return waitForFixedUpdate;
        }

        isActive = false;
        coroutine = null;
    }

    public void UpdateStartPosition()
    {
        startPoint = transform.position;
    }

    private void StopMove()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }

        isActive = false;
    }
}
