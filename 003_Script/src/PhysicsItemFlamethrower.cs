/*
 * Flame trap on the Ground layer. The first time the player enters a range trigger, a repeating
 * flame cycle starts; each round turns on a separate flame trigger above the block for span
 * seconds, then waits interval seconds. A player touching the flame trigger takes damage. A
 * round's flame is skipped when an upward raycast finds something else in its path, and Pause and
 * Resume hold the cycle between rounds. Awake builds the range trigger, and Init must follow it to
 * read settings, size that trigger and build the flame collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhysicsItemFlamethrower : PhysicsItemBase
{
    public PhysicsFlamethrowerSettings physicsFlamethrowerSettings;

    public BoxCollider boxCollider;

    GameObject flameObject;
    BoxCollider flameCollider;

    bool isActive = false;

    private RaycastHit[] hitBuffer = new RaycastHit[1];

    public System.Action onFlamingStart;
    public System.Action onFlamingEnd;

    private bool isPaused;

    /// <summary>
    /// Puts the flame box's bottom half a unit above the pivot; for example, flameHeight 3 gives
    /// center y 2, spanning y 0.5 to 3.5.
    /// </summary>
    private Vector3 flameCenter =>
        new Vector3(0, 0.5f + physicsFlamethrowerSettings.flameHeight / 2, 0);

    void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Ground");
        boxCollider = gameObject.AddComponent<BoxCollider>();
        // The range trigger is created here rather than in Init, so OnEnable can rely on
        // triggerObject existing.
        CreateTriggerGameObject(false);
        physicsTriggerHandler.onTriggerEnter = OnWithinTriggerEnter;
    }

    public override void Init(UgcCore.ObjectCore.Logic.CoreObject coreObject)
    {
        base.Init(coreObject);
        physicsFlamethrowerSettings =
            _coreObject.GetConfigData<PhysicsFlamethrowerSettings>();
        GenerateFlameCollider();
        physicsTriggerHandler.boxCollider.center = physicsFlamethrowerSettings.center;
        physicsTriggerHandler.boxCollider.size = physicsFlamethrowerSettings.size;
    }

    void GenerateFlameCollider()
    {
        flameObject = new GameObject("FlameCollider");
        flameObject.transform.parent = transform;
        flameObject.transform.localPosition = Vector3.zero;
        var flameTrigger = flameObject.AddComponent<PhysicsTriggerHandler>();
        flameTrigger.onTriggerEnter = HandleOnFlameTriggerEnter;
        flameCollider = flameTrigger.boxCollider;
        flameCollider.isTrigger = true;
        // The flame starts off and is switched on only inside the Flame cycle.
        flameCollider.enabled = false;
        flameCollider.size = new Vector3(1, physicsFlamethrowerSettings.flameHeight, 1);
        flameCollider.center = flameCenter;
    }

    void HandleOnFlameTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            PlayerController.instance.TakeDamage(null);
        }
    }

    public void ResizeCollider(Vector3 size, Vector3 center)
    {
        boxCollider.size = size;
        boxCollider.center = center;
    }

    void OnEnable()
    {
        // Re-enabling resets the cycle state: the flame is off, and isActive false lets the next
        // player entry start a fresh cycle after OnDisable stopped the coroutine.
        boxCollider.enabled = true;
        if (flameCollider != null)
        {
            flameCollider.enabled = false;
        }

        triggerObject.SetActive(true);
        triggerObject.transform.position = transform.position;
        triggerObject.transform.rotation = transform.rotation;

        isActive = false;
        isPaused = false;
    }

    void OnDisable()
    {
        boxCollider.enabled = false;
        flameCollider.enabled = false;
        triggerObject.SetActive(false);
        StopAllCoroutines();
    }

    void OnWithinTriggerEnter(Collider other)
    {
        // isActive keeps a second entry from starting a second coroutine.
        if (other.CompareTag("Player") && !isActive)
        {
            Activate();
        }
    }

    void Activate()
    {
        isActive = true;
        StartCoroutine(Flame());
    }

    void OnDrawGizmos()
    {
        // Draws only in the test scene once settings exist: red for the activation range and green
        // for the flame box.
        if (physicsFlamethrowerSettings == null || !IsTestScene)
            return;

        var rangeColor = Color.red;
        rangeColor.a = 0.5f;
        Gizmos.color = rangeColor;
        Gizmos.DrawCube(transform.position + physicsFlamethrowerSettings.center,
            physicsFlamethrowerSettings.size);

        var flameColor = Color.green;
        flameColor.a = 0.5f;
        Gizmos.color = flameColor;
        Gizmos.DrawCube(transform.position + flameCenter,
            new Vector3(1, physicsFlamethrowerSettings.flameHeight, 1));
    }

    public void Pause()
    {
        isPaused = true;
    }

    public void Resume()
    {
        isPaused = false;
    }

    IEnumerator Flame()
    {
        WaitForSeconds interval = new WaitForSeconds(physicsFlamethrowerSettings.interval);
        WaitForSeconds span = new WaitForSeconds(physicsFlamethrowerSettings.span);

        while (true)
        {
            // Pause is checked only at the top of a round, so a round already under way still runs
            // its span and interval; while paused, the loop checks again every frame.
            if (!isPaused)
            {
                // Looks up over the flame's height for anything that would block it.
                var hitGround = Physics.RaycastNonAlloc(transform.position, Vector3.up,
                    hitBuffer, physicsFlamethrowerSettings.flameHeight) > 0;

                if (hitGround)
                {
                    // Hits on objects named TriggerObject, on reward pickups or on the player do
                    // not block the flame.
                    if (hitBuffer[0].collider.name == "TriggerObject" ||
                         hitBuffer[0].collider.GetComponent<PhysicsReward>() ||
                        hitBuffer[0].collider.CompareTag("Player"))
                    {
                        hitGround = false;
                    }
                }

                // When the flame is blocked, the collider stays off and onFlamingStart is skipped,
                // but the round still waits span and raises onFlamingEnd.
                if (!hitGround)
                {
                    flameCollider.enabled = true;
                    onFlamingStart?.Invoke();
                }

                yield return span;
                flameCollider.enabled = false;
                onFlamingEnd?.Invoke();

                // fireOnlyOnce ends the coroutine after the first round; isActive stays true, so
                // the trap does not fire again until the object is re-enabled.
                if (physicsFlamethrowerSettings.fireOnlyOnce)
                    yield break;

                // For example, span 1 and interval 2 give one second of flame every three seconds.
                yield return interval;
            }
            else
            {
                yield return null;
            }
        }
    }
}
