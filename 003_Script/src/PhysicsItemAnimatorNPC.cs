/*
 * Runs an animated boss NPC: SetData loads hp, team, path points and timed events, and Activate
 * starts a chain of GoKit tweens along the path points. Each tween completion starts the next
 * segment along with a Z-rotation coroutine. Per-step tween updates fire animation events by
 * elapsed time; those switch Animator states. Animation frame events start or stop a bullet system
 * picked by the current state's gun setting. Hits lower hp until the death effect plays, and Reset
 * puts the NPC back to its pre-activation state.
 */
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Object.ObjectLogic;
using System;
using System.Collections;
using System.Collections.Generic;
using Tmp;
using UnityEngine;
using BossBlockV2 = Script.Manager.Object.ObjectLogic.BossBlockV2;

public class PhysicsItemAnimatorNPC : PhysicsItemBase
{
    /// <summary>
    /// Raised each time one path segment tween finishes.
    /// </summary>
    public Action onTweenComplete;
    public Action onPathComplete;
    public Action onFinish;
    /// <summary>
    /// Called on every tween update with the elapsed path time in seconds.
    /// </summary>
    public Action<float> onUpdate;
    public Action onDeath;
    /// <summary>
    /// When false, the parent is moved to the camera every fixed step, so the path is laid out
    /// relative to the view.
    /// </summary>
    public bool useWorldSpace;

    private BossBlockV2.AnimatorData animatorData;
    private bool isActive;
    /// <summary>
    /// Seconds since the current pass over the path began, advanced by fixedDeltaTime on each tween
    /// update.
    /// </summary>
    private float currentTime;
    /// <summary>
    /// Index of the point the running segment heads to; a segment runs from currentIdx - 1 to
    /// currentIdx.
    /// </summary>
    private int currentIdx;
    /// <summary>
    /// Next event to check. Events are taken in list order, at most one per update, so the list
    /// must be sorted by time.
    /// </summary>
    private int currentEventIdx;
    /// <summary>
    /// Name of the last animation event's state; HandleOnGunFire picks the gun setting by this
    /// name.
    /// </summary>
    private string currentStateName;
    private List<AnimationPathPoint> animationPathPoints;
    private List<AnimationEventPoint> eventPoints;
    private Coroutine animatorCoroutine;
    private Coroutine rotateCoroutine;
    private Vector3 startPosition;
    private Animator animator;
    private PhysicsBossSettings settings;
    private GameObject firePoint;
    private int hp;
    private Coroutine blinkCoroutine;
    private AnimationFrameEvent animationFrameEvent;
    private Rigidbody rb;
    private PhysicsProject.PhysicsBulletSystem physicsBulletSystem;
    /// <summary>
    /// Local-space velocity, measured from the change in local position over one fixed step.
    /// </summary>
    private Vector3 velocity;
    private Vector3 prevPosition;
    private GameObject customBulletPrefab;

    private void Awake()
    {
        // Animator updates run in the physics step, in step with the FixedUpdate tweens and
        // coroutines.
        animator = GetComponentInChildren<Animator>();
        animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
        isDamageable = true;
        isAttackable = true;
        animationFrameEvent = GetComponentInChildren<AnimationFrameEvent>();
        animationFrameEvent.fireEvent += HandleOnGunFire;
        animationFrameEvent.stopEvent += HandleOnGunFireStop;
        // Array.Find returns null when no child is named "shooter", and then this line throws.
        firePoint = Array.Find(GetComponentsInChildren<Transform>(), obj => obj.name == "shooter").gameObject;
        GetComponentInChildren<Collider>().gameObject.layer = LayerMask.NameToLayer("Boss");
        // The collider is made a trigger and the rigidbody kinematic, so OnTriggerEnter reports
        // player contact while only tweens move the body.
        GetComponentInChildren<Collider>().isTrigger = true;
        rb = GetComponentInChildren<Rigidbody>();
        if (rb == null)
        {
            rb = gameObject.AddComponent<Rigidbody>();
        }
        rb.isKinematic = true;
    }

    public void SetData(BossBlockV2.AnimatorData animatorData)
    {
        this.animatorData = animatorData;
        hp = animatorData.hp;
        useWorldSpace = animatorData.useWorldSpace;
        animationPathPoints = animatorData.animationPathPoints;
        eventPoints = animatorData.eventPoints;
        // A srcId of 0 means no boss config: the team is -1 and settings stays null.
        if (animatorData.srcId == 0)
        {
            teamId = -1;
            return;
        }
        ReadTeamIdFromConfig();
    }

    private void ReadTeamIdFromConfig()
    {
        var configData = DataConfigManager.GetInstance().GetConfigData<PhysicConfigData>("physic_config_data");
        settings = configData.GetConfigData(animatorData.srcId) as PhysicsBossSettings;
        if (settings == null)
        {
            // Also reached when the config entry for srcId is not a PhysicsBossSettings.
            throw new Exception("PhysicsBossSettings is null (srcId: " + animatorData.srcId + ")");
        }
        teamId = settings.TeamId;
    }

    public void SetCustomBulletPrefab(GameObject customBulletPrefab)
    {
        this.customBulletPrefab = customBulletPrefab;
    }

    /// <summary>
    /// Called from an animation frame event and ignored while inactive. It keeps one bullet system
    /// and replaces it only when the current state's gun setting differs from the one it was built
    /// with.
    /// </summary>
    private void HandleOnGunFire()
    {
        if (!isActive)
        {
            return;
        }
        var gunSettings = settings.bossSettingItems.Find(obj => obj.name == currentStateName).gunSetting;
        if (gunSettings == null)
        {
            throw new Exception("Gun setting file is unassigned: " + settings.name);
        }
        if (physicsBulletSystem != null && physicsBulletSystem.gunSettings != gunSettings)
        {
            Destroy(physicsBulletSystem);
            physicsBulletSystem = null;
        }
        if (physicsBulletSystem == null)
        {
            physicsBulletSystem = gameObject.AddComponent<PhysicsProject.PhysicsBulletSystem>().Init(gunSettings, teamId, firePoint.transform, customBulletPrefab);
        }
        physicsBulletSystem.Fire();
    }

    private void HandleOnGunFireStop()
    {
        if (physicsBulletSystem != null)
        {
            physicsBulletSystem.Ceasefire();
        }
    }

    private void FixedUpdate()
    {
        if (!isActive)
        {
            return;
        }
        if (!useWorldSpace)
        {
            FollowCamera();
        }
        // Example: a local x move of 0.1 over a 0.02 s step gives velocity x = 5. Local position
        // is used, so the camera follow does not count as motion.
        velocity = (transform.localPosition - prevPosition) / Time.fixedDeltaTime;
        prevPosition = transform.localPosition;
    }

    private void FollowCamera()
    {
        // Subtracting the camera's own z gives z = 0, so the parent takes only the camera's x and
        // y.
        var position = Camera.main.transform.position - new Vector3(0f, 0f, Camera.main.transform.position.z);
        position.z = 0f;
        transform.parent.position = position;
    }

    public Vector3 GetVelocity()
    {
        return velocity;
    }

    public void Activate()
    {
        isActive = true;
        if (!useWorldSpace)
        {
            FollowCamera();
        }
        // The first segment runs from point 0 to point 1, so the path needs at least two points;
        // with fewer, only the flags and collider are set.
        currentIdx = 1;
        currentTime = currentEventIdx = 0;
        GetComponentInChildren<Collider>().enabled = true;
        if (animationPathPoints == null || animationPathPoints.Count == 0 || currentIdx >= animationPathPoints.Count)
        {
            return;
        }
        transform.localPosition = animationPathPoints[0].localPosition;
        var scale = animationPathPoints[0].scale;
        // A point's scale is multiplied per axis by its scaleX and scaleY factors.
        scale.x *= animationPathPoints[0].scaleX;
        scale.y *= animationPathPoints[0].scaleY;
        transform.localScale = scale;
        // Path angles are negated when applied to Z rotation; the tween does not rotate, so the
        // Rotate coroutine handles turning.
        transform.eulerAngles = new Vector3(0f, 0f, -animationPathPoints[0].angle);
        var span = animationPathPoints[0].duration;
        var config = GetTweenConfig(span);
        Go.to(transform, span, config);
        var tmpFromAngle = -animationPathPoints[0].angle;
        var tmpToAngle = -animationPathPoints[1].angle;
        rotateCoroutine = StartCoroutine(Rotate(tmpFromAngle, tmpToAngle, span));
    }

    private GoTweenConfig GetTweenConfig(float span)
    {
        var config = new GoTweenConfig();
        // A start point holding a path of more than two points makes the segment follow a spline
        // through it; otherwise it moves straight to the target point's local position.
        if (animationPathPoints[currentIdx - 1].path != null && animationPathPoints[currentIdx - 1].path.Length > 2)
        {
            var positionPathTweenProperty = new PositionPathTweenProperty(
                new GoSpline(animationPathPoints[currentIdx - 1].path, true),
                false, true,
                GoLookAtType.None, null);
            config.addTweenProperty(positionPathTweenProperty);
        }
        else
        {
            config.localPosition(animationPathPoints[currentIdx].localPosition, false);
        }
        // The target point's scale is multiplied by the start point's scaleX and scaleY factors.
        var tmpScale = animationPathPoints[currentIdx].scale;
        tmpScale.x *= animationPathPoints[currentIdx - 1].scaleX;
        tmpScale.y *= animationPathPoints[currentIdx - 1].scaleY;
        config.onUpdate(HandleUpdate);
        config.scale(tmpScale, false);
        config.onComplete(HandleOnTweenComplete);
        // Fixed-update tweens keep HandleUpdate's fixedDeltaTime counting in step with real tween
        // time.
        config.setUpdateType(GoUpdateType.FixedUpdate);
        return config;
    }

    /// <summary>
    /// Chains segments. Example with three points: after 0→1 finishes, currentIdx becomes 2 and
    /// tween 1→2 runs for point 1's duration. After that, currentIdx reaches 3 and wraps to 1.
    /// Event time and index are reset, onPathComplete fires, and either onFinish ends the run or
    /// the NPC snaps back to point 0 and loops.
    /// </summary>
    private void HandleOnTweenComplete(AbstractGoTween tween)
    {
        if (onTweenComplete != null)
        {
            onTweenComplete();
        }
        currentIdx++;
        if (currentIdx >= animationPathPoints.Count)
        {
            currentIdx = 1;
            currentTime = currentEventIdx = 0;
            if (onPathComplete != null)
            {
                onPathComplete();
            }
            if (!animatorData.loop)
            {
                if (onFinish != null)
                {
                    onFinish();
                }
                return;
            }
            transform.localPosition = animationPathPoints[0].localPosition;
            var scale = animationPathPoints[0].scale;
            scale.x *= animationPathPoints[0].scaleX;
            scale.y *= animationPathPoints[0].scaleY;
            transform.localScale = scale;
            var tmpFromAngle = -animationPathPoints[0].angle;
            var tmpSpan = animationPathPoints[0].duration;
            var tmpToAngle = -animationPathPoints[currentIdx].angle;
            // Rotation restarts only while a coroutine reference is held; after StopTween clears
            // it, later segments move without turning.
            if (rotateCoroutine != null)
            {
                StopCoroutine(rotateCoroutine);
                rotateCoroutine = StartCoroutine(Rotate(tmpFromAngle, tmpToAngle, tmpSpan));
            }
        }
        else
        {
            var scale = animationPathPoints[currentIdx - 1].scale;
            scale.x *= animationPathPoints[currentIdx - 1].scaleX;
            scale.y *= animationPathPoints[currentIdx - 1].scaleY;
            transform.localScale = scale;
            var fromAngle = -animationPathPoints[currentIdx - 1].angle;
            var span = animationPathPoints[currentIdx - 1].duration;
            var toAngle = -animationPathPoints[currentIdx].angle;
            if (rotateCoroutine != null)
            {
                StopCoroutine(rotateCoroutine);
                rotateCoroutine = StartCoroutine(Rotate(fromAngle, toAngle, span));
            }
        }
        // Both branches leave currentIdx pointing at the next target, so the new tween uses the
        // duration of the segment's start point.
        var config = GetTweenConfig(animationPathPoints[currentIdx - 1].duration);
        Go.to(transform, animationPathPoints[currentIdx - 1].duration, config);
    }

    private void HandleUpdate(AbstractGoTween tween)
    {
        // Time is checked before it grows, so an event at time 0 fires on the very first update.
        // Only Animation events with a state name change state, but every event is consumed.
        if (currentEventIdx < eventPoints.Count && currentTime >= eventPoints[currentEventIdx].time)
        {
            if (eventPoints[currentEventIdx].actionType == AnimationPanelActionType.Animation)
            {
                if (!string.IsNullOrEmpty(eventPoints[currentEventIdx].actionData.stateName))
                {
                    currentStateName = eventPoints[currentEventIdx].actionData.stateName;
                    PlayAnimation(eventPoints[currentEventIdx].actionData);
                }
            }
            currentEventIdx++;
        }
        currentTime += Time.fixedDeltaTime;
        if (onUpdate != null)
        {
            onUpdate(currentTime);
        }
    }

    private void PlayAnimation(AnimationActionData actionData)
    {
        // A running animation is cut off and its material reset before the new one starts.
        if (animatorCoroutine != null)
        {
            StopCoroutine(animatorCoroutine);
            animatorCoroutine = null;
            ResetMaterial();
        }
        var animatorStateName = settings.bossSettingItems.Find(obj => obj.name == actionData.stateName).animationClip.name;
        int playCount = actionData.playCount;
        if (actionData.isLoop)
        {
            // A looping event plays until stopped, because normalizedTime never reaches
            // int.MaxValue in practice.
            playCount = int.MaxValue;
        }
        animatorCoroutine = StartCoroutine(AnimatorCoroutine(animatorStateName, playCount));
    }

    private void ResetMaterial()
    {
        if (animationFrameEvent != null)
        {
            animationFrameEvent.ResetMaterial();
        }
    }

    /// <summary>
    /// Stops gunfire, replays the state from its start, and waits one frame per check so the state
    /// info reflects the new state. normalizedTime counts completed loops, so playCount 2 waits for
    /// two full plays. The Animator then cross-fades to "default" over 0.25 s.
    /// </summary>
    private IEnumerator AnimatorCoroutine(string animatorStateName, int playCount)
    {
        HandleOnGunFireStop();
        animator.Play(animatorStateName, 0, 0f);
        AnimatorStateInfo tmpAnimatorStateInfo;
        do
        {
            yield return null;
            tmpAnimatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
        }
        while (tmpAnimatorStateInfo.normalizedTime < playCount);
        animator.CrossFadeInFixedTime("default", 0.25f);
        animatorCoroutine = null;
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only a living NPC hurts the player, and contact also freezes its movement.
        if (other.tag == "Player" && hp > 0)
        {
            PlayerController.instance.TakeDamage(null);
            StopTween();
        }
    }

    /// <summary>
    /// Each hit removes exactly 1 hp whatever the power. The blink starts only when none is
    /// running.
    /// </summary>
    public override void TakeDamage(float power = 0f)
    {
        base.TakeDamage(power);
        hp--;
        if (animatorData.enableHitEffect && blinkCoroutine == null)
        {
            blinkCoroutine = StartCoroutine(Blink());
        }
        if (hp <= 0)
        {
            // Only the first child named "died_effect" is used. Its renderers are shown, its
            // particles and sound played, and onDeath is delayed by the particle start delay when
            // that delay is non-zero.
            foreach (var obj in GetComponentsInChildren<Transform>())
            {
                if (obj.name == "died_effect")
                {
                    foreach (var renderer in obj.GetComponentsInChildren<Renderer>())
                    {
                        renderer.enabled = true;
                    }
                    var particleSystem = obj.GetComponent<ParticleSystem>();
                    particleSystem.Play();
                    if (!Mathf.Approximately(particleSystem.main.startDelayMultiplier, 0f))
                    {
                        Invoke("InvokeOnDeath", particleSystem.main.startDelayMultiplier);
                    }
                    else if (onDeath != null)
                    {
                        onDeath();
                    }
                    var audioClip = obj.GetComponent<AudioSource>().clip;
                    AudioManager.GetInstance().PlaySound(audioClip);
                    break;
                }
            }
            // Death stops all movement and animation coroutines, disables further contact and
            // removes the gun.
            StopTween();
            animator.Play("die");
            GetComponentInChildren<Collider>().enabled = false;
            if (physicsBulletSystem != null)
            {
                Destroy(physicsBulletSystem);
                physicsBulletSystem = null;
            }
        }
    }

    private void InvokeOnDeath()
    {
        if (onDeath != null)
        {
            onDeath();
        }
    }

    /// <summary>
    /// t rises by fixedDeltaTime / span per step. Example: span 1 s with 0.02 s steps gives 50
    /// steps, and the last angle set is at t = 0.98. With span 0, t becomes infinity after one step
    /// and the loop ends.
    /// </summary>
    private IEnumerator Rotate(float fromAngle, float toAngle, float span)
    {
        var waitForFixedUpdate = new WaitForFixedUpdate();
        var from = new Vector3(0f, 0f, fromAngle);
        var to = new Vector3(0f, 0f, toAngle);
        var t = 0f;
        while (t < 1f)
        {
            transform.eulerAngles = Vector3.Lerp(from, to, t);
            yield return waitForFixedUpdate;
            t += Time.fixedDeltaTime / span;
        }
    }

    private IEnumerator Blink()
    {
        var renderers = GetComponentsInChildren<Renderer>();
        var originalIntensities = new Dictionary<Renderer, float>();
        foreach (var renderer in renderers)
        {
            // Only renderers whose material has _EmissionIntensity flash; each one's old value is
            // stored so it can be restored.
            if (renderer.material.HasProperty("_EmissionIntensity"))
            {
                var originalValue = renderer.material.GetFloat("_EmissionIntensity");
                renderer.material.SetFloat("_EmissionIntensity", 0.333f);
                originalIntensities.Add(renderer, originalValue);
            }
        }
        // The flash lasts 0.1 s; clearing blinkCoroutine afterwards lets the next hit flash again.
        yield return new WaitForSeconds(0.1f);
        foreach (var entry in originalIntensities)
        {
            entry.Key.material.SetFloat("_EmissionIntensity", entry.Value);
        }
        blinkCoroutine = null;
    }

    /// <summary>
    /// Reset moves the parent back to this position.
    /// </summary>
    public void SetStartPosition(Vector3 startPosition)
    {
        this.startPosition = startPosition;
    }

    private void StopTween()
    {
        // Kills every GoKit tween on the transform, so the completion chain in
        // HandleOnTweenComplete stops too; the blink coroutine keeps running.
        Go.killAllTweensWithTarget(transform);
        if (animatorCoroutine != null)
        {
            StopCoroutine(animatorCoroutine);
            animatorCoroutine = null;
        }
        if (rotateCoroutine != null)
        {
            StopCoroutine(rotateCoroutine);
            rotateCoroutine = null;
        }
    }

    public void Reset()
    {
        // Cancels a pending delayed InvokeOnDeath, so a reset during the death delay does not
        // report death afterwards.
        CancelInvoke();
        StopTween();
        if (animationFrameEvent != null)
        {
            animationFrameEvent.ResetMaterial();
        }
        animator.Play("default");
        animator.transform.localScale = Vector3.one;
        isActive = false;
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.rotation = Quaternion.identity;
        // The parent goes back to the stored start position and hp refills from the data, so
        // Activate can run the path again.
        transform.parent.position = startPosition;
        hp = animatorData.hp;
        HandleOnGunFireStop();
    }

    private void OnDestroy()
    {
        if (physicsBulletSystem != null)
        {
            Destroy(physicsBulletSystem);
            physicsBulletSystem = null;
        }
    }
}
