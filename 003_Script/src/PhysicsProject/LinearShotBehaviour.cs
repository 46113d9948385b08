/*
 * Fires pooled bullets in a straight line on a repeating timer and moves them itself each physics
 * step instead of with forces. Init fills the pool, then Fire and Ceasefire set a trigger flag
 * that FixedUpdate reads against a real-time schedule. Bullets are reused once inactive,
 * deactivated when they leave the screen, and the pool grows when every bullet is in flight.
 * ScheduleToDestory lets bullets still in flight finish before Destory removes them and this
 * component.
 */
namespace PhysicsProject
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class LinearShotBehaviour : BaseShotBehaviour
    {
        readonly List<BulletData> bullets = new List<BulletData>();
        /// <summary>
        /// Infinity keeps FixedUpdate from firing until Fire sets a real time.
        /// </summary>
        float fireTime = Mathf.Infinity;
        /// <summary>
        /// Bullets created up front by Init; ActivateBullet adds more when all of them are active.
        /// </summary>
        const int kPoolSize = 6;
        PhysicsShotPattern pattern;
        int teamId;
        Transform firePointTransform;
        bool isPlayer; // indicate whether the gun belongs to the player
        bool isFireTriggered;
        bool isFiring;
        bool shouldDestory;
        /// <summary>
        /// When set, replaces the pattern's bullet prefab for this shooter, including the bullets
        /// created in Init.
        /// </summary>
        GameObject alternativeBulletPrefab;

        public LinearShotBehaviour Init(PhysicsShotPattern pattern, int teamId, bool isPlayer = false, GameObject alternativeBulletPrefab = null)
        {
            this.pattern = pattern;
            this.teamId = teamId;
            this.isPlayer = isPlayer;
            this.alternativeBulletPrefab = alternativeBulletPrefab;

            // The pool depends on pattern, teamId and alternativeBulletPrefab, so the fields must
            // be set before this loop runs.
            for (int i = 0; i < kPoolSize; ++i)
            {
                InstantiateBullet();
            }

            return this;
        }

        public void SetFirePointTransform(Transform firePointTransform)
        {
            this.firePointTransform = firePointTransform;
        }

        public void Fire(float startDelay)
        {
            isFireTriggered = true;

            // Calling Fire again while already firing only sets the trigger again and does not
            // restart the timer.
            if (!isFiring)
            {
                isFiring = true;

                // A zero delay fires at once and schedules the next shot after
                // |bulletBetweenDelay|. For example, at t=10 with 0.25 the next shot is due at
                // 10.25; otherwise the first shot comes after startDelay.
                if (Mathf.Approximately(startDelay, 0))
                {
                    ActivateBullet();
                    // Uses real time, so the fire rate ignores Time.timeScale; shots still happen
                    // only on FixedUpdate steps.
                    fireTime = Time.realtimeSinceStartup + Mathf.Abs(pattern.bulletBetweenDelay);
                }
                else
                {
                    fireTime = Time.realtimeSinceStartup + startDelay;
                }
            }
        }

        public void Ceasefire()
        {
            // Firing stops at the next due shot time, when FixedUpdate sees the trigger is off.
            isFireTriggered = false;
        }

        BulletData InstantiateBullet()
        {
            BulletData data = new BulletData();
            GameObject gameObject = null;

            if (alternativeBulletPrefab != null)
            {
                gameObject = UnityEngine.Object.Instantiate(alternativeBulletPrefab);
            }
            else
            {
                gameObject = UnityEngine.Object.Instantiate(pattern.bulletPrefab);
            }

            data.rigidbody = gameObject.GetComponent<Rigidbody>();
            // A kinematic body is added when the prefab has none, so MovePosition in FixedUpdate
            // moves the bullet without gravity or forces.
            if (data.rigidbody == null)
            {
                data.rigidbody = gameObject.AddComponent<Rigidbody>();
                data.rigidbody.isKinematic = true;
            }

            // Trigger colliders detect hits without pushing other bodies.
            gameObject.GetComponentInChildren<Collider>().isTrigger = true;

            // BulletContainer
            gameObject.transform.parent = bulletContainer.transform;
            // Pooled bullets start inactive; activeSelf marks which ones are free.
            gameObject.SetActive(false);

            BulletComponent bulletComponent = gameObject.AddComponent<BulletComponent>();
            bulletComponent.teamId = teamId;
            if (pattern.hitEffect != null)
            {
                bulletComponent.SetHitEffect(pattern.hitEffect);
            }

            data.gameObject = gameObject;
            data.renderer = gameObject.GetComponentInChildren<Renderer>();
            if (data.renderer == null)
            {
                // Bullets without a Renderer use their particle system's shape mesh renderer,
                // which is needed for the visibility check in FixedUpdate.
                data.renderer = gameObject.GetComponentInChildren<ParticleSystem>().shape.meshRenderer;
            }
            bullets.Add(data);
            return data;
        }

        void ActivateBullet()
        {
            var shouldInstantiateNew = true;
            BulletData data = null;

            // Reuses the first inactive bullet in pool order.
            for (var i = 0; i < bullets.Count; i++)
            {
                if (!bullets[i].gameObject.activeSelf)
                {
                    shouldInstantiateNew = false;
                    data = bullets[i];
                    break;
                }
            }

            if (shouldInstantiateNew) // if all bullet are active
            {
                data = InstantiateBullet();
            }

            var firePointPosition = firePointTransform.position;
            // Depth comes from the player, not the fire point, so every bullet moves in the
            // player's z plane.
            firePointPosition.z = PlayerController.instance.transform.position.z;
            data.gameObject.transform.position = firePointPosition;

            data.gameObject.SetActive(true);

            if (pattern.inheritVelocity)
            {
                var initVelocity = isPlayer ? PlayerController.instance.GetVelocity() : GetComponent<PhysicsItemAnimatorNPC>().GetVelocity();

                data.initialVelocity = initVelocity;
                // Only horizontal motion is inherited from the player or from this object's NPC
                // animator.
                data.initialVelocity.y = 0f;
            }
            else
            {
                data.initialVelocity = Vector3.zero;
            }

            Vector3 direction = Vector3.left;
            if (isPlayer && PlayerController.instance.IsFreeMode())
            {
                // In free mode, the player's direction value multiplies the left-pointing x, so
                // bullets can fire to the right.
                direction.x *= PlayerController.instance.GetFreeModePlayerDirection();
            }

            // Rotates the base direction by -startAngle around z and rotates the bullet the same
            // way. For example, startAngle 90 turns left (-1,0,0) into up (0,1,0).
            data.direction = Quaternion.Euler(0, 0, -pattern.startAngle) * direction;
            data.gameObject.transform.rotation = Quaternion.Euler(0f, 0f, -pattern.startAngle);
        }

        void FixedUpdate()
        {
            if (isFiring && Time.realtimeSinceStartup >= fireTime)
            {
                if (isFireTriggered)
                {
                    ActivateBullet();
                    fireTime = Time.realtimeSinceStartup + Mathf.Abs(pattern.bulletBetweenDelay);
                }
                else
                {
                    // The trigger was released, so firing stops here and the next Fire starts a
                    // new schedule.
                    isFiring = false;
                }
            }

            var activeCounter = 0;

            for (int i = 0; i < bullets.Count; ++i)
            {
                if (bullets[i].gameObject.activeSelf)
                {
                    // NOTE: assume speed as m/s with fixed FPS
                    var position = bullets[i].rigidbody.position + pattern.bulletSpeed * Time.fixedDeltaTime * bullets[i].direction;
                    if (bullets[i].initialVelocity != Vector3.zero)
                    {
                        position += bullets[i].initialVelocity * Time.fixedDeltaTime;
                    }
                    
                    bullets[i].rigidbody.MovePosition(position);

                    var isBulletInCamera = bullets[i].renderer.isVisible;

                    // Bullets are checked against the screen bounds only once their renderer is
                    // not visible, and are returned to the pool when outside.
                    if (!isBulletInCamera)
                    {
                        var bulletScreenPos = Camera.main.WorldToScreenPoint(bullets[i].gameObject.transform.position);

                        if (bulletScreenPos.x < 0
                            || bulletScreenPos.x > Screen.width
                            || bulletScreenPos.y < 0
                            || bulletScreenPos.y > Screen.height
                        )
                        {
                            bullets[i].gameObject.SetActive(false);
                        }
                    }

                    // Counts bullets that were active at the start of this step, including ones
                    // just deactivated, so destruction waits for a step with none active.
                    ++activeCounter;
                }
            }

            // Destroys only after ScheduleToDestory and once no bullet is still in flight.
            if (activeCounter == 0 && shouldDestory)
            {
                isFiring = false;
                Destory();
            }
        }

        public void ScheduleToDestory()
        {
            shouldDestory = true;
        }

        public void Destory()
        {
            // The enabled check makes repeated calls do nothing, since the first call disables the
            // component.
            if (enabled)
            {
                enabled = false;
                isFiring = isFireTriggered = false;
                bullets.ForEach(obj => Destroy(obj.gameObject));
                bullets.Clear();
                Destroy(this);
            }
        }
    }
}
