/*
 * Turns a configured block into a heavy rock that starts at rest and moves once something calls
 * Move. Entering its activation trigger raises onActivate the first time the player comes near.
 * Move either lets gravity take it or runs a scripted fixed-step slide. Collisions are sorted in
 * Process: some objects are ignored, wooden boxes are broken, the player may be hurt depending on
 * which side they touch, and anything else stops the slide and raises onCollided. OnEnable and
 * OnDisable reset all motion state, so the rock can be reused from its spawn point.
 */
using System.Collections;
using PhysicsProject;
using PhysicsProject.Scripts.Physics;
using UnityEngine;
using UnityEngine.Serialization;

public class PhysicsItemGiantRock : PhysicsItemBase
{
    public PhysicsGiantRockSettings physicsGiantRockSettings;
    /// <summary>
    /// Index 0 is the solid collider and index 1 is its trigger copy; Awake replaces whatever the
    /// inspector held, and ResizeCollider keeps both the same size.
    /// </summary>
    public BoxCollider[] boxColliders;
    public System.Action onActivate;
    public System.Action onCollided;

    /// <summary>
    /// Kinematic until Move runs with usePhysics, so gravity has no effect before the rock is
    /// released.
    /// </summary>
    private Rigidbody rb;
    private Vector3 startPoint;
    private bool usePhysics;
    private bool isActive;
    private bool isPaused;
    private Vector3 moveDirection => physicsGiantRockSettings.moveDirection;
    private float moveSpeed => physicsGiantRockSettings.moveSpeed;
    private float moveDist => physicsGiantRockSettings.moveDist;
    private float drag => physicsGiantRockSettings.drag;
    /// <summary>
    /// Only Vector3.down enables the landing snap in Process; any other value leaves the rock where
    /// the collision stopped it.
    /// </summary>
    [SerializeField] private Vector3 gravityDirection = Vector3.down;
    private ConstantForce constantForce;
    private Coroutine coroutine;

    private void Awake()
    {
        // The spawn position, used both as the distance origin for scripted moves and as the reset
        // point in OnDisable.
        startPoint = transform.position;
        boxColliders = new BoxCollider[2];
        boxColliders[0] = gameObject.AddComponent<BoxCollider>();
        boxColliders[1] = gameObject.AddComponent<BoxCollider>();
        boxColliders[0].isTrigger = false;
        boxColliders[1].isTrigger = true;
        rb = gameObject.AddComponent<Rigidbody>();
        // Position X and Z and all rotation are frozen, so under physics the rock can only fall or
        // rise along world Y.
        rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
        rb.useGravity = true;
        rb.isKinematic = true;
        rb.collisionDetectionMode = CollisionDetectionMode.Discrete;
        // Mass of 1000 makes the rock hard to push around once it is non-kinematic; OnEnable and
        // OnDisable restore the same value.
        rb.mass = 1000;
        gameObject.layer = LayerMask.NameToLayer("Ground");
    }

    public override void Init(UgcCore.ObjectCore.Logic.CoreObject coreObject)
    {
        base.Init(coreObject);
        // Settings assigned in the inspector win; otherwise they come from the core object, which
        // base.Init must set first.
        if (physicsGiantRockSettings == null)
        {
            physicsGiantRockSettings = _coreObject.GetConfigData<PhysicsGiantRockSettings>();
        }
        usePhysics = physicsGiantRockSettings.usePhysics;
        rb.drag = drag;
        CreateTriggerGameObject();
        // The separate activation area is sized from the settings, and its enter callback is
        // routed here rather than to this object's own colliders.
        physicsTriggerHandler.onTriggerEnter = OnWithinTriggerEnter;
        physicsTriggerHandler.boxCollider.size = physicsGiantRockSettings.size;
        physicsTriggerHandler.boxCollider.center = physicsGiantRockSettings.center;
        // A rock that damages on all four sides is moved off the Ground layer.
        if (physicsGiantRockSettings.physicsDamageSide == PhysicsDamageSide.UpDownLeftRight)
        {
            gameObject.layer = LayerMask.NameToLayer("Ignore CapsuleCast");
        }
    }

    public void ResizeCollider(Vector3 size, Vector3 center)
    {
        foreach (var boxCollider in boxColliders)
        {
            boxCollider.size = size;
            boxCollider.center = center;
        }
    }

    public void Pause()
    {
        // A sleeping body with no scripted move running is left alone, so Resume only wakes
        // bodies that Pause itself put to sleep.
        if (!rb.IsSleeping() || coroutine != null)
        {
            isPaused = true;
            rb.Sleep();
        }
    }

    public void Resume()
    {
        // Only undoes a sleep that Pause recorded, so a body that went to sleep on its own is not
        // forced awake.
        if (isPaused)
        {
            isPaused = false;
            rb.WakeUp();
        }
    }

    private void OnEnable()
    {
        isActive = false;
        isPaused = false;
        foreach (var boxCollider in boxColliders)
        {
            boxCollider.enabled = true;
        }
        // Stops any scripted slide left over from a previous life before the body is made
        // kinematic again.
        StopMove();
        rb.isKinematic = true;
        rb.mass = 1000;
        rb.useGravity = true;
        if (triggerObject != null)
        {
            triggerObject.SetActive(true);
            // The activation area is put back over the rock, since the rock may have moved away
            // from it.
            triggerObject.transform.position = transform.position;
            triggerObject.transform.rotation = transform.rotation;
        }
    }

    private void OnDisable()
    {
        // Snaps back to spawn before the next OnEnable, so a re-enabled rock starts over instead
        // of continuing from where it stopped.
        transform.position = startPoint;
        foreach (var boxCollider in boxColliders)
        {
            boxCollider.enabled = false;
        }
        StopMove();
        rb.isKinematic = true;
        rb.mass = 1000;
        rb.useGravity = true;
        if (triggerObject != null)
        {
            triggerObject.SetActive(false);
        }
    }

    private void OnWithinTriggerEnter(Collider other)
    {
        // isActive makes onActivate fire once per enable; OnEnable clears it.
        if (other.CompareTag("Player") && !isActive)
        {
            isActive = true;
            onActivate?.Invoke();
        }
    }

    public void Move()
    {
        // Physics mode only drops kinematic and lets gravity move the body, with drag taken from
        // the settings.
        if (usePhysics)
        {
            rb.isKinematic = false;
            return;
        }

        // Guard against stacking a second slide coroutine on top of a running one.
        if (coroutine == null)
        {
            coroutine = StartCoroutine(FixedUpdateCoroutine());
        }
    }

    private IEnumerator FixedUpdateCoroutine()
    {
        var waitForFixedUpdate = new WaitForFixedUpdate();
        while (true)
        {
            // While paused the loop keeps waiting each fixed step without advancing, so Resume
            // carries on from the same spot.
            if (isPaused)
            {
                yield return waitForFixedUpdate;
                continue;
            }

            var velocity = moveDirection * moveSpeed;
            // Moves the transform directly, once per fixed step. Example: direction (0,-1,0),
            // speed 5 and a fixed step of 0.02 move it 0.1 units each step.
            transform.position += velocity * Time.fixedDeltaTime;
            // Compares squared lengths to avoid a square root. With a moveDist of 3 and 0.1 per
            // step, the loop ends on about the 31st step, once 3.1 exceeds 3.
            if ((transform.position - startPoint).sqrMagnitude > moveDist * moveDist)
            {
                break;
            }

            yield return waitForFixedUpdate;
        }

        // Cleared on a normal finish so a later Move can start a new coroutine.
        coroutine = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        IgnorePlatform(other);
        Process(other);
    }

    private void OnCollisionEnter(Collision collision)
    {
        IgnorePlatform(collision.collider);
        Process(collision.collider);
    }

    private void IgnorePlatform(Collider coll)
    {
        var platform = coll.GetComponent<PhysicsItemPlatform>();
        // Once a moving platform touches the rock, both rock colliders ignore it from then on.
        if (platform != null && platform.isMoveable)
        {
            Physics.IgnoreCollision(coll, boxColliders[0]);
            Physics.IgnoreCollision(coll, boxColliders[1]);
        }
    }

    private void Process(Collider coll)
    {
        // Order matters here: bullets are ignored, and a wooden box is broken without stopping the
        // rock, so the rock keeps moving through it.
        var bullet = coll.GetComponent<BulletComponent>();
        if (bullet)
            return;

        var destructibleWoodenBox = coll.GetComponent<PhysicsItemDestructibleWoodenbox>();

        if (destructibleWoodenBox != null)
        {
            destructibleWoodenBox.Destruct();
            return;
        }

        // Trigger handlers, rewards and ropes pass through without stopping the rock.
        if (coll.GetComponent<PhysicsTriggerHandler>() || coll.GetComponent<PhysicsReward>() || coll.GetComponent<PhysicsItemRope>())
        {
            return;
        }

        var platform = coll.GetComponent<PhysicsItemPlatform>();
        if (platform != null && platform.isMoveable)
        {
            return;
        }

        if (coll.CompareTag("Player"))
        {
            HandlePlayer(coll);
            return;
        }

        // Anything that reaches this point halts a scripted slide.
        StopMove();

        // In physics mode, landing on another trigger freezes the body again. Other giant rocks
        // and a collider named "FlameCollider" are excluded.
        if (usePhysics && coll.isTrigger && !coll.GetComponent<PhysicsItemGiantRock>() &&
            coll.name != "FlameCollider")
        {
            rb.isKinematic = true;
            if (gravityDirection == Vector3.down)
            {
                var collBoxCollider = coll.GetComponent<BoxCollider>();
                var boundsWorld = coll.transform.TransformPoint(collBoxCollider.center);
                boundsWorld.x = transform.position.x;
                // Places the rock on top of the other box. Example: box center y 2, box height 1
                // and rock height 4 give y = 2 + 0.5 + 2 + 0.05 = 4.55. The rock keeps its own x,
                // while z comes from the box center.
                boundsWorld.y += collBoxCollider.size.y / 2 + boxColliders[0].size.y / 2 + 0.05f;
                transform.position = boundsWorld;
            }
        }

        onCollided?.Invoke();
    }

    private void HandlePlayer(Collider coll)
    {
        var damageSide = physicsGiantRockSettings.physicsDamageSide;
        if (damageSide == PhysicsDamageSide.None)
        {
            return;
        }
        var direction = coll.transform.position - transform.position;
        // Works in the rock's local space, so the side check follows the rock's rotation.
        direction = transform.InverseTransformDirection(direction);
        // Angle of the player around the rock. A player straight above at local (0,2) gives 90,
        // which counts as up; a player at (-1,0) gives 180, which counts as left.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        var up = false;
        var down = false;
        var left = false;
        var right = false;

        if (angle > -135 && angle < -45)
        {
            down = true;
        }
        else if (angle > -45 && angle < 45)
        {
            right = true;
        }
        else if (angle > 45 && angle < 135)
        {
            up = true;
        }
        else
        {
            left = true;
        }

        var intDamageSide = (int)damageSide;
        bool isMeetDamage = false;

        // A side only counts when every bit of that side's flag is already set in the configured
        // value, so one damageSide can combine several sides.
        if (down && intDamageSide == (intDamageSide | (int)PhysicsDamageSide.Down))
        {
            isMeetDamage = true;
        }
        else if (right && intDamageSide == (intDamageSide | (int)PhysicsDamageSide.Right))
        {
            isMeetDamage = true;
        }
        else if (left && intDamageSide == (intDamageSide | (int)PhysicsDamageSide.Left))
        {
            isMeetDamage = true;
        }
        else if (up && intDamageSide == (intDamageSide | (int)PhysicsDamageSide.Up))
        {
            isMeetDamage = true;
        }

        if (isMeetDamage)
        {
            // Only a hit from a damaging side stops the rock and raises onCollided; touching a
            // harmless side leaves the slide running.
            PlayerController.instance.TakeDamage(transform);
            StopMove();
            onCollided?.Invoke();
        }
    }

    private void OnDrawGizmos()
    {
        // Draws the activation area only in the test scene, offset from the rock by the configured
        // center.
        if (physicsGiantRockSettings == null || !IsTestScene)
            return;

        var color = Color.blue;
        color.a = 0.333f;
        Gizmos.color = color;
        Gizmos.DrawCube(transform.position + physicsGiantRockSettings.center, physicsGiantRockSettings.size);
    }

    private void StopMove()
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
            coroutine = null;
        }
    }
}
