/*
 * Drives one player's animation clips and visual effects from the events its PlayerController
 * raises. The constructor subscribes the handlers and creates the PlayerAnimation. ContentUpdated
 * then binds that animation to the spawned model and finds the particle and plane children.
 * PrepareAnimation or Run sets the level mode that most handlers branch on. Every handler passes
 * through guards (dead or stopped, flying, mid-attack) and ends in SetAnimatorState, which plays
 * the clip, reads back the resulting state and switches particles to match. Start clears the
 * per-run flags, Stop resets the model, and DestoyEvent unsubscribes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UgcCore.CameraCore;
using UgcCore.Effects;
using UgcCore.EventCore;
using UnityEngine;
using Random = UnityEngine.Random;
using Script.Config;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using Script.Module.Effects;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Game;
using UgcCore.AudioCore;
using Script.Manager.Object.ObjectLogic;
using Script.Module.Object;

public class AnimationControlBase
{
    /// <summary>
    /// Each instance owns its PlayerAnimation; Init creates it, and each ContentUpdated binds it
    /// to this instance's Id and Animator.
    /// </summary>
    protected PlayerAnimation playerAnimation;

    /// <summary>
    /// Passed to PlayerAnimation.ContentUpdated and to AudioManager.PlayPlayerEffect, so animation
    /// and sounds are keyed to this player.
    /// </summary>
    protected int Id;

    GameCamera gameCamera;

    protected Player player;
    protected PlayerController playerController;

    EffectModule effectModule;

    /// <summary>
    /// Callback run at the very end of CauseOfDeath, after the death clip and the physics death
    /// tween have been started.
    /// </summary>
    Action Die;

    /// <summary>
    /// Keyed by death cause. PlayDeathTween indexes it directly, so every Death value that reaches
    /// CauseOfDeath needs an entry in the config or the lookup throws.
    /// </summary>
    Dictionary<Death, DeathTackDataItem> _deathTackDatas;

    /// <summary>
    /// Snapshot of the body's local transform, taken in ContentUpdated. Reset and OnSetAsHumanState
    /// write it back, and both skip the restore while body is still null.
    /// </summary>
    protected Vector3 localScale = Vector3.zero;
    protected Vector3 localPosotion = Vector3.zero;
    protected Quaternion localRotation = Quaternion.identity;

    /// <summary>
    /// Stored by CauseOfDeath so that DeathFall, run later as the tween's callback, can pick the
    /// falling clip that matches the rising one.
    /// </summary>
    protected Death deathCause;
    /// <summary>
    /// The state PlayerAnimation reports after the last Play, not the requested trigger. Most
    /// handlers compare against it so that they don't restart a clip that is already playing.
    /// </summary>
    protected AnimationStateDefine currentAnimationState;

    protected Transform body;
    protected GameObject _fly;

    /// <summary>
    /// IsStop and IsDead are combined by GetStateActive; nearly every handler ignores its event
    /// while either one is set.
    /// </summary>
    protected bool IsStop;
    protected bool IsDead;
    /// <summary>
    /// While set, SetAnimatorState drops every trigger except Airplane.
    /// </summary>
    protected bool IsFlying;
    /// <summary>
    /// Chooses Running or Idle when an attack finishes on the ground in Free mode.
    /// </summary>
    protected bool isFreeModeMoving = false;

    /// <summary>
    /// True between StartSlide and EndSlide; AttackFinish goes back to Slide while it is set.
    /// </summary>
    bool isOnSlide;

    /// <summary>
    /// True between OnGunFireStart and OnGunFireEnd. Together with the controller's isShootout, it
    /// switches running, jumping and sliding to their Rob variants.
    /// </summary>
    bool isGunFire;

    /// <summary>
    /// Holds the camera effect started at speed Level5, so that a lower speed level or
    /// StopAllEffect can stop it.
    /// </summary>
    EffectEntity _hightSpeedEffect;

    PlayerEffect playerEffect;

    /// <summary>
    /// SetFootOffset always sets this to zero, so GetFootPosition is simply the body position.
    /// </summary>
    Vector3 _footOffset = Vector3.zero;

    /// <summary>
    /// Set by PrepareAnimation and Run. Until then it stays None, which matches no case in
    /// StartMove or AttackFinish, so those do nothing, and the Free-mode handlers return early.
    /// </summary>
    LevelMode currentMode = LevelMode.None;

    ParticleSystem slideEffect;
    ParticleSystem runEffect;
    GameObject _speed5Effect;

    /// <summary>
    /// Init runs last, so an override of Init sees every field assigned. playerController is read
    /// from _player, so a null player throws here.
    /// </summary>
    public AnimationControlBase(int id, GameCamera _gameCamera, Player _player, EffectModule _effectModule, Action die)
    {
        Id = id;
        gameCamera = _gameCamera;
        player = _player;
        playerController = _player.PlayerController;
        effectModule = _effectModule;
        Die = die;
        Init();
    }

    /// <summary>
    /// Subscribes before anything else, so the handlers are live from construction on. The null
    /// check keeps a PlayerAnimation that an override assigned before calling this base method.
    /// </summary>
    protected virtual void Init()
    {
        AddListener();
        _deathTackDatas = DataConfigManager.GetInstance().GetDeathTackConfigData().GetDeathTackItemDatas();
        if (playerAnimation == null)
        {
            playerAnimation = new PlayerAnimation();
        }
    }

    /// <summary>
    /// Free and Parkour do the same thing: Idle, plane hidden and flying cleared. Shooter goes
    /// straight into flight. Any other mode only sets empty and records the mode.
    /// </summary>
    public void PrepareAnimation(LevelMode mode)
    {
        playerAnimation?.SetEmpty(true);
        currentMode = mode;
        switch (mode)
        {
            case LevelMode.Free:
                playerAnimation?.PrepareAnimation(AnimationStateDefine.Idle);
                if (_fly)
                {
                    _fly.SetActive(false);
                }
                IsFlying = false;
                break;
            case LevelMode.Parkour:
                playerAnimation?.PrepareAnimation(AnimationStateDefine.Idle);
                if (_fly)
                {
                    _fly.SetActive(false);
                }
                IsFlying = false;
                break;
            case LevelMode.Shooter:
                ForceFlyMode();
                break;
        }
    }

    /// <summary>
    /// Unlike PrepareAnimation, this leaves the plane and IsFlying untouched in Free and Parkour.
    /// Parkour starts on Running instead of Idle.
    /// </summary>
    public void Run(LevelMode mode)
    {
        playerAnimation?.SetEmpty(true);
        currentMode = mode;
        switch (mode)
        {
            case LevelMode.Free:
                playerAnimation?.PrepareAnimation(AnimationStateDefine.Idle);
                break;
            case LevelMode.Parkour:
                playerAnimation?.PrepareAnimation(AnimationStateDefine.Running);
                break;
            case LevelMode.Shooter:
                ForceFlyMode();
                break;
        }
    }

    /// <summary>
    /// Clears the flags that make the handlers ignore events. It leaves IsFlying and currentMode as
    /// they are.
    /// </summary>
    public virtual void Start()
    {

        playerAnimation?.Start();
        IsStop = false;
        IsDead = false;
        isOnSlide = false;
        isGunFire = false;
        isFreeModeMoving = false;
    }

    /// <summary>
    /// IsStop is set first, so any controller event raised during the reset is ignored by the
    /// guarded handlers.
    /// </summary>
    public virtual void Stop()
    {
        IsStop = true;
        playerAnimation?.Stop();
        Reset();
    }

    /// <summary>
    /// Calls PrepareAnimation directly instead of SetAnimatorState, so the Idle clip is not blocked
    /// by IsFlying, which is cleared just after.
    /// </summary>
    protected virtual void Reset()
    {
        playerAnimation?.PrepareAnimation(AnimationStateDefine.Idle);
        if (_fly)
        {
            _fly.SetActive(false);
        }
        IsFlying = false;
        isFreeModeMoving = false;
        SetWeaponModelActive(false);
        StopAllEffect();

        if (body != null)
        {
            body.localScale = localScale;
            body.localPosition = localPosotion;
            body.localRotation = localRotation;
        }
    }

    /// <summary>
    /// Must be called before dropping this object, since the controller events and the update of
    /// its own animation still point at its methods.
    /// </summary>
    public void DestoyEvent()
    {
        RemoveListener();
        playerAnimation?.Stop();
    }

    /// <summary>
    /// The "plane" and "player_speed" children are dereferenced without a check, so content must
    /// contain both. The run and slide particle children are optional. playerAnimation must already
    /// exist from Init, and the effect module from GameManager replaces the one passed to the
    /// constructor.
    /// </summary>
    public virtual void ContentUpdated(GameObject content, Animator ani)
    {
        effectModule = GameManager.GetInstance().GetModule<EffectModule>();
        SetFootOffset();
        playerAnimation.ContentUpdated(Id, ani);
        body = content.transform;
        _fly = body.Find("plane").gameObject;

        Transform t;
        t = content.transform.Find("player_run");
        if (t != null)
        {
            runEffect = t.GetComponent<ParticleSystem>();
        }
        t = content.transform.Find("player_sliderparticle");
        if (t != null)
        {
            slideEffect = t.GetComponent<ParticleSystem>();
        }
        _speed5Effect = body.Find("player_speed").gameObject;
        _speed5Effect.SetActive(false);

        // The transform snapshot is taken here, so Reset and OnSetAsHumanState restore the pose
        // the model had when it was attached.
        localScale = body.localScale;
        localPosotion = body.localPosition;
        localRotation = body.localRotation;

        if (_fly)
        {
            _fly.SetActive(false);
        }

        playerEffect = body.GetComponent<PlayerEffect>();

        if (playerEffect)
        {
            playerEffect.CloseAll();
        }

        // Goes through the IsFlying guard, so when the model is swapped mid-flight no Jump clip is
        // started.
        SetAnimatorState(AnimationStateDefine.Jump);
    }

    void SetFootOffset()
    {
        _footOffset = Vector3.zero;
    }

    /// <summary>
    /// While flying, only Airplane gets through. The state is read back from playerAnimation rather
    /// than copied from the trigger, so currentAnimationState and the particles follow whatever
    /// PlayerAnimation actually settled on.
    /// </summary>
    protected virtual void SetAnimatorState(AnimationStateDefine triggerName)
    {
        if (IsFlying && triggerName != AnimationStateDefine.Airplane)
        {
            return;
        }
        playerAnimation.Play(triggerName);
        currentAnimationState = playerAnimation.GetCurrentState();

        PlayEffect(currentAnimationState);
    }

    /// <summary>
    /// Shows the weapon and sets AnimationEnd to AttackFinish, so the end of the clip returns the
    /// player to locomotion. The slide particles are hidden after PlayEffect, because PlayEffect
    /// turns them on again if the state read back is still Slide.
    /// </summary>
    private void OnAttackAnimation(AnimationStateDefine actionStateDefine)
    {
        SetWeaponModelActive(true);
        playerAnimation.SetEmpty(false);
        playerAnimation.AnimationEnd = AttackFinish;
        SetAnimatorState(actionStateDefine);
        if (slideEffect != null)
            slideEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignored while dead or stopped. Example: in Free mode, grounded and not moving gives Idle,
    /// and airborne gives Falling. In Parkour or Shooter, grounded always gives plain Running;
    /// CheckSpeedUp may later raise it to FastRunning. With mode None, only the priority is
    /// cleared.
    /// </summary>
    void AttackFinish()
    {
        if (GetStateActive())
        {
            return;
        }
        SetWeaponModelActive(false);
        playerAnimation.ClearPriority();
        if (isOnSlide)
        {
            SetAnimatorState(AnimationStateDefine.Slide);
        }
        else
        {
            switch (currentMode)
            {
                case LevelMode.Free:
                    if (playerController.IsGrounded())
                    {
                        if (isFreeModeMoving)
                        {
                            SetAnimatorState(AnimationStateDefine.Running);
                        }
                        else
                        {
                            SetAnimatorState(AnimationStateDefine.Idle);
                        }
                    }
                    else
                    {
                        SetAnimatorState(AnimationStateDefine.Falling);
                    }
                    break;
                case LevelMode.Parkour:
                case LevelMode.Shooter:
                    if (playerController.IsGrounded())
                    {
                        SetAnimatorState(AnimationStateDefine.Running);
                    }
                    else
                    {
                        SetAnimatorState(AnimationStateDefine.Falling);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Every call first stops the run particles and hides the slide particles, so only the new
    /// state can turn them back on. Jump and SuperSpringJump leave the hand effects as they are.
    /// </summary>
    void PlayEffect(AnimationStateDefine actionStateDefine)
    {
        if (runEffect)
        {
            runEffect.Stop(true);
        }
        if (slideEffect)
        {
            slideEffect.gameObject.SetActive(false);
        }
        switch (actionStateDefine)
        {
            case AnimationStateDefine.Running:
            case AnimationStateDefine.RobRunning:
            case AnimationStateDefine.FastRunning:
                if (playerEffect)
                {
                    playerEffect.CloseAll();
                }
                if (runEffect)
                {
                    runEffect.gameObject.SetActive(true);
                    runEffect.Play(true);
                }
                break;
            case AnimationStateDefine.Jump:
            case AnimationStateDefine.SuperSpringJump:
                break;
            case AnimationStateDefine.Slide:
                if (playerEffect)
                {
                    playerEffect.CloseAll();
                }
                if (slideEffect)
                {
                    slideEffect.gameObject.SetActive(true);
                }
                if (slideEffect)
                {
                    slideEffect.Play(true);
                }
                break;
            // The attack cases give both hand effects the current clip length. The second argument
            // to ShowRightHand differs per attack, and GroundAttack and GroundAttack3 share the
            // same value.
            case AnimationStateDefine.AirAttack:
                if (playerEffect)
                {
                    playerEffect.CloseAll();
                }
                if (playerEffect)
                {
                    playerEffect.ShowLeftHand(playerAnimation.GetCurrentLenght());
                }
                if (playerEffect)
                {
                    playerEffect.ShowRightHand(playerAnimation.GetCurrentLenght(), 4);
                }
                break;
            case AnimationStateDefine.AttackSliding:
                if (playerEffect)
                {
                    playerEffect.CloseAll();
                }
                if (playerEffect)
                {
                    playerEffect.ShowLeftHand(playerAnimation.GetCurrentLenght());
                }
                if (playerEffect)
                {
                    playerEffect.ShowRightHand(playerAnimation.GetCurrentLenght(), 5);
                }
                break;
            // Unlike the other attack cases, this one shows the hands without calling CloseAll
            // first.
            case AnimationStateDefine.GroundAttack1:
                if (playerEffect)
                {
                    playerEffect.ShowLeftHand(playerAnimation.GetCurrentLenght());
                }
                if (playerEffect)
                {
                    playerEffect.ShowRightHand(playerAnimation.GetCurrentLenght(), 1);
                }
                break;
            case AnimationStateDefine.GroundAttack2:
                if (playerEffect)
                {
                    playerEffect.CloseAll();
                }
                if (playerEffect)
                {
                    playerEffect.ShowLeftHand(playerAnimation.GetCurrentLenght());
                }
                if (playerEffect)
                {
                    playerEffect.ShowRightHand(playerAnimation.GetCurrentLenght(), 2);
                }
                break;
            case AnimationStateDefine.GroundAttack3:
                if (playerEffect)
                {
                    playerEffect.CloseAll();
                }
                if (playerEffect)
                {
                    playerEffect.ShowLeftHand(playerAnimation.GetCurrentLenght());
                }
                if (playerEffect)
                {
                    playerEffect.ShowRightHand(playerAnimation.GetCurrentLenght(), 3);
                }
                break;
            case AnimationStateDefine.GroundAttack:
                if (playerEffect)
                {
                    playerEffect.CloseAll();
                }
                if (playerEffect)
                {
                    playerEffect.ShowLeftHand(playerAnimation.GetCurrentLenght());
                }
                if (playerEffect)
                {
                    playerEffect.ShowRightHand(playerAnimation.GetCurrentLenght(), 3);
                }
                break;
            case AnimationStateDefine.Airplane:
                if (playerEffect)
                {
                    playerEffect.CloseAll();
                }
                break;
            default:
                if (playerEffect)
                {
                    playerEffect.CloseAll();
                }
                break;
        }
    }

    /// <summary>
    /// Each reference is checked separately. The run and slide children may be missing from the
    /// model, and the high-speed effect only exists after a Level5 speed change.
    /// </summary>
    private void StopAllEffect()
    {
        if (_hightSpeedEffect)
        {
            _hightSpeedEffect.Stop();
        }

        if (_speed5Effect != null)
        {
            _speed5Effect.SetActive(false);
        }

        if (runEffect != null)
        {
            runEffect.Stop();
        }

        if (slideEffect != null)
        {
            slideEffect.gameObject.SetActive(false);
        }

        if (playerEffect)
        {
            playerEffect.CloseAll();
        }
    }

    /// <summary>
    /// Returns early once dead or stopped, so repeated damage does not restart the death. Nip rises
    /// with NipDeathUp and every other cause with DeathUp. While flying, the clip change is dropped
    /// by the IsFlying guard, but the tween and Die still run.
    /// </summary>
    public virtual void CauseOfDeath(Death death)
    {
        if (GetStateActive())
        {
            return;
        }
        PlayAudioEffect(PlayerAudioEvent.DIE);
        IsDead = true;
        deathCause = death;
        StopAllEffect();
        SetWeaponModelActive(false);
        switch (death)
        {
            case Death.Damage:
                SetAnimatorState(AnimationStateDefine.DeathUp);
                break;
            case Death.nip:
                SetAnimatorState(AnimationStateDefine.NipDeathUp);
                break;
            case Death.fall:
                SetAnimatorState(AnimationStateDefine.DeathUp);
                break;
            case Death.Unknown:
                SetAnimatorState(AnimationStateDefine.DeathUp);
                break;
            default:
                SetAnimatorState(AnimationStateDefine.DeathUp);
                break;
        }
        // DeathFall is handed to the controller as onStartFalling, so the second half of the death
        // clip is played from that callback rather than here.
        PlayDeathTween(death, DeathFall);
        Die?.Invoke();
    }

    void PlayAudioEffect(PlayerAudioEvent audioEvent)
    {
        AudioManager.GetInstance().PlayPlayerEffect(Id, audioEvent);
    }

    /// <summary>
    /// Reads three values for this cause from the death config and passes them, along with the
    /// callback, to the controller's physics death. Nothing runs without a controller.
    /// </summary>
    void PlayDeathTween(Death death, Action onStartFalling = null)
    {
        if (playerController != null)
        {
            playerController.PlayPhysicsDeathAnimation(_deathTackDatas[death].xOffset, _deathTackDatas[death].yOffsetMax, _deathTackDatas[death].delay,
                onStartFalling);
        }
    }

    /// <summary>
    /// Public, so it can be called repeatedly from outside. During gunfire with isShootout it
    /// forces RobRunning. Otherwise it only toggles between Running and FastRunning when one of
    /// them is already playing, so jumps, slides and attacks are never cut off here.
    /// </summary>
    public virtual void CheckSpeedUp()
    {
        if (GetStateActive())
        {
            return;
        }

        if (!playerController.IsGrounded())
        {
            return;
        }

        if (isGunFire && playerController.isShootout)
        {
            if (currentAnimationState != AnimationStateDefine.RobRunning)
            {
                SetAnimatorState(AnimationStateDefine.RobRunning);
            }
        }
        else if (currentAnimationState == AnimationStateDefine.Running || currentAnimationState == AnimationStateDefine.FastRunning)
        {
            // Example: while Running, once the camera has started moving and the controller is
            // chasing it, this switches to FastRunning. When either condition stops holding, it
            // drops back to Running.
            if (IsSpeedUp())
            {
                if (currentAnimationState != AnimationStateDefine.FastRunning)
                {
                    SetAnimatorState(AnimationStateDefine.FastRunning);
                }
            }
            else
            {
                if (currentAnimationState != AnimationStateDefine.Running)
                {
                    SetAnimatorState(AnimationStateDefine.Running);
                }
            }
        }
    }

    /// <summary>
    /// Both must hold: the camera has started moving and the controller reports it is chasing the
    /// camera.
    /// </summary>
    bool IsSpeedUp()
    {
        return gameCamera.GetIsStartMove() && playerController.IsChasingCamera();
    }

    /// <summary>
    /// Mirrors the cause mapping in CauseOfDeath: nip goes to NipDeathDown and every other cause to
    /// DeathFall.
    /// </summary>
    protected virtual void DeathFall()
    {
        switch (deathCause)
        {
            case Death.Damage:
                SetAnimatorState(AnimationStateDefine.DeathFall);
                break;
            case Death.nip:
                SetAnimatorState(AnimationStateDefine.NipDeathDown);
                break;
            case Death.fall:
                SetAnimatorState(AnimationStateDefine.DeathFall);
                break;
            case Death.Unknown:
                SetAnimatorState(AnimationStateDefine.DeathFall);
                break;
            default:
                SetAnimatorState(AnimationStateDefine.DeathFall);
                break;
        }
    }

    /// <summary>
    /// Covers only the six melee states. The gunfire states RobRunning, RobSlide and AttackAirRob
    /// are not included, so StartMove can replace them.
    /// </summary>
    bool CheckIsAttack()
    {
        return (currentAnimationState == AnimationStateDefine.AirAttack
                || currentAnimationState == AnimationStateDefine.GroundAttack
                || currentAnimationState == AnimationStateDefine.GroundAttack1
                || currentAnimationState == AnimationStateDefine.GroundAttack2
                || currentAnimationState == AnimationStateDefine.GroundAttack3
                || currentAnimationState == AnimationStateDefine.AttackSliding);
    }

    /// <summary>
    /// True when dead or stopped; handlers treat true as a reason to ignore the event.
    /// </summary>
    bool GetStateActive()
    {
        return IsDead || IsStop;
    }

    /// <summary>
    /// Dereferences body, so the dust effects in Landing and Jumping need ContentUpdated to have
    /// run.
    /// </summary>
    Vector3 GetFootPosition()
    {
        return body.position + _footOffset;
    }

    /// <summary>
    /// Runs from Init, so events can reach the handlers before ContentUpdated. Every subscription
    /// here has a matching removal in RemoveListener, and the two lists must be kept in step when
    /// events are added.
    /// </summary>
    void AddListener()
    {
        playerController.onStartIdle += Blocking;
        playerController.onStartMoving += StartMove;
        playerController.onLanding += Landing;
        playerController.onStartFalling += Falling;
        playerController.onStartJumping += Jumping;
        playerController.onTakeDamage += TakeDamage;
        playerController.onStartSlide += StartSlide;
        playerController.onEndSlide += EndSlide;
        playerController.onSetAsFlyState += OnSetAsFlyState;
        playerController.onSetAsHumanState += OnSetAsHumanState;

        playerController.onBigSpringJump += BigSpringJump;
        playerController.onSmallSpringJump += SmallSpringJump;
        playerController.onSuperSpringJump += SuperSpringJump;

        playerController.onAttackAir += OnAttackAir;
        playerController.onAttackGround += OnAttackGround;
        playerController.onAttackSliding += OnAttackSliding;

        playerController.onSpeedLevelChange += OnSpeedChange;

        playerController.onEnterCombatMode += OnEnterCombat;
        playerController.onExitCombatMode += OnExitCombat;

        playerController.onGunFireStart += OnGunFireStart;
        playerController.onGunFireEnd += OnGunFireEnd;

        playerController.onGunFireStartOnGround += OnGunFireStartOnGround;
        playerController.onGunFireStartOnAir += OnGunFireStartOnAir;
        playerController.onGunFireStartWhileSliding += OnGunFireStartWhileSliding;

        playerController.onFreeModeIdle += OnFreeModeIdle;
        playerController.onFreeModeMove += OnFreeMove;
    }

    void RemoveListener()
    {
        playerController.onStartIdle -= Blocking;
        playerController.onStartMoving -= StartMove;
        playerController.onLanding -= Landing;
        playerController.onStartFalling -= Falling;
        playerController.onStartJumping -= Jumping;
        playerController.onTakeDamage -= TakeDamage;
        playerController.onStartSlide -= StartSlide;
        playerController.onEndSlide -= EndSlide;
        playerController.onSetAsFlyState -= OnSetAsFlyState;
        playerController.onSetAsHumanState -= OnSetAsHumanState;

        playerController.onBigSpringJump -= BigSpringJump;
        playerController.onSmallSpringJump -= SmallSpringJump;
        playerController.onSuperSpringJump -= SuperSpringJump;

        playerController.onAttackAir -= OnAttackAir;
        playerController.onAttackGround -= OnAttackGround;
        playerController.onAttackSliding -= OnAttackSliding;

        playerController.onSpeedLevelChange -= OnSpeedChange;

        playerController.onEnterCombatMode -= OnEnterCombat;
        playerController.onExitCombatMode -= OnExitCombat;

        playerController.onGunFireStart -= OnGunFireStart;
        playerController.onGunFireStartOnGround -= OnGunFireStartOnGround;
        playerController.onGunFireStartOnAir -= OnGunFireStartOnAir;
        playerController.onGunFireStartWhileSliding -= OnGunFireStartWhileSliding;
        playerController.onGunFireEnd -= OnGunFireEnd;
        playerController.onFreeModeIdle -= OnFreeModeIdle;
        playerController.onFreeModeMove -= OnFreeMove;
    }

    /// <summary>
    /// Subscribed to onStartIdle. The base version has no effect either way, so any behaviour comes
    /// from overrides.
    /// </summary>
    protected virtual void Blocking()
    {
        if (GetStateActive())
        {
            return;
        }
    }

    /// <summary>
    /// Falls of 5 or more grid cells play DownRolling and queue the follow-up clip. Example:
    /// fellGrid 6 with IsSpeedUp true plays DownRolling, then FastRunning. Smaller falls switch
    /// straight to RobRunning, FastRunning or Running, and skip the switch if that state is already
    /// playing.
    /// </summary>
    protected virtual void ParkourStartMove(int fellGrid)
    {
        if (fellGrid >= 5)
        {
            SetAnimatorState(AnimationStateDefine.DownRolling);
            if (isGunFire && playerController.isShootout)
            {
                playerAnimation.SetNext(AnimationStateDefine.RobRunning);
            }
            else
            {
                if (IsSpeedUp())
                {
                    playerAnimation.SetNext(AnimationStateDefine.FastRunning);
                }
                else
                {
                    playerAnimation.SetNext(AnimationStateDefine.Running);
                }
            }

        }
        else
        {
            if (isGunFire && playerController.isShootout)
            {
                if (currentAnimationState != AnimationStateDefine.RobRunning)
                {
                    SetAnimatorState(AnimationStateDefine.RobRunning);
                }
            }
            else
            {
                if (IsSpeedUp())
                {
                    if (currentAnimationState != AnimationStateDefine.FastRunning)
                    {
                        SetAnimatorState(AnimationStateDefine.FastRunning);
                    }
                }
                else
                {
                    if (currentAnimationState != AnimationStateDefine.Running)
                    {
                        SetAnimatorState(AnimationStateDefine.Running);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ignored while flying, dead or stopped, or during a melee attack, so that landing does not
    /// cut a swing short. Free mode does nothing here; OnFreeMove and OnFreeModeIdle drive it
    /// instead.
    /// </summary>
    protected virtual void StartMove(int fellGrid)
    {
        if (IsFlying)
        {
            return;
        }

        if (GetStateActive())
        {
            return;
        }

        if (CheckIsAttack())
        {
            return;
        }
        playerAnimation.SetEmpty(true);
        switch (currentMode)
        {
            case LevelMode.Parkour:
                ParkourStartMove(fellGrid);
                break;
            case LevelMode.Free:
                break;
            case LevelMode.Shooter:
                ParkourStartMove(fellGrid);
                break;
        }
    }

    /// <summary>
    /// Has no dead or stopped guard. The dust is placed ahead of the foot by run speed ×
    /// fixedDeltaTime × 5 along x. Example: speed 10 and a fixedDeltaTime of 0.02 put it 1 unit
    /// ahead.
    /// </summary>
    void Landing()
    {
        effectModule?.PlayStageEffect(EffectDefine.GroundDust, GetFootPosition() + new Vector3(playerController.GetCurrentRunSpeed() * Time.fixedDeltaTime * 5, 0, 0));
    }

    /// <summary>
    /// Checks run in priority order. During gunfire it goes to RobJunpDown (checking isGunFire
    /// alone, without isShootout). Each spring jump goes to its own down clip, running variants go
    /// to WalkingDown, and Jump goes to Falling. An AirAttack keeps playing, and anything else
    /// falls.
    /// </summary>
    protected virtual void Falling()
    {
        if (GetStateActive())
        {
            return;
        }

        if (isGunFire)
        {
            if (currentAnimationState != AnimationStateDefine.RobJunpDown)
            {
                SetAnimatorState(AnimationStateDefine.RobJunpDown);
                SetWeaponModelActive(isGunFire);
            }
            return;
        }

        if (currentAnimationState == AnimationStateDefine.BigSpringJump)
        {
            SetAnimatorState(AnimationStateDefine.BigSpringJumpDown);
            return;
        }
        if (currentAnimationState == AnimationStateDefine.SuperSpringJump)
        {
            SetAnimatorState(AnimationStateDefine.SuperSpringJumpDown);
            return;
        }

        if (currentAnimationState == AnimationStateDefine.SmallSpringJump)
        {
            SetAnimatorState(AnimationStateDefine.SmallSpringJumpDown);
            return;
        }

        if (currentAnimationState == AnimationStateDefine.Running || currentAnimationState == AnimationStateDefine.RobRunning || currentAnimationState == AnimationStateDefine.FastRunning)
        {
            playerAnimation.SetEmpty(true);
            SetAnimatorState(AnimationStateDefine.WalkingDown);
            return;
        }

        if (currentAnimationState == AnimationStateDefine.Jump)
        {
            playerAnimation.SetEmpty(true);
            SetAnimatorState(AnimationStateDefine.Falling);
            return;
        }

        if ((currentAnimationState == AnimationStateDefine.AirAttack))
        {
            return;
        }
        SetAnimatorState(AnimationStateDefine.Falling);
    }

    /// <summary>
    /// Dust appears only if the controller still reports grounded, offset by speed × fixedDeltaTime
    /// × 3 (speed 10 at 0.02 gives 0.6). The weapon is hidden even for RobJump, and the jump sound
    /// plays only for a plain Jump.
    /// </summary>
    protected virtual void Jumping()
    {
        if (GetStateActive())
        {
            return;
        }
        if (playerController.IsGrounded())
        {
            effectModule?.PlayStageEffect(EffectDefine.JumpDust, GetFootPosition() + new Vector3(playerController.GetCurrentRunSpeed() * Time.fixedDeltaTime * 3, 0, 0));
        }
        playerAnimation.SetEmpty(true);
        SetWeaponModelActive(false);
        if (isGunFire && playerController.isShootout)
        {
            SetAnimatorState(AnimationStateDefine.RobJump);
        }
        else
        {
            SetAnimatorState(AnimationStateDefine.Jump);
            PlayAudioEffect(PlayerAudioEvent.JUMP);
        }
    }

    /// <summary>
    /// The damage type is ignored; every hit counts as Death.Damage.
    /// </summary>
    protected virtual void TakeDamage(int type)
    {
        if (GetStateActive())
        {
            return;
        }

        CauseOfDeath(Death.Damage);
    }

    /// <summary>
    /// isOnSlide is set before the clip, so an attack that finishes mid-slide returns to Slide.
    /// ClearPriority lets the slide replace whatever is currently playing.
    /// </summary>
    protected virtual void StartSlide()
    {
        if (GetStateActive())
        {
            return;
        }
        isOnSlide = true;
        playerAnimation.ClearPriority();
        if (isGunFire && playerController.isShootout)
        {
            SetAnimatorState(AnimationStateDefine.RobSlide);
        }
        else
        {
            SetAnimatorState(AnimationStateDefine.Slide);
        }

    }

    /// <summary>
    /// Only changes the clip if the slide clip is still playing. If an attack took over,
    /// AttackFinish picks the next clip later, now with isOnSlide false.
    /// </summary>
    protected virtual void EndSlide()
    {
        if (GetStateActive())
        {
            return;
        }
        isOnSlide = false;
        if ((currentAnimationState == AnimationStateDefine.Slide) || (currentAnimationState == AnimationStateDefine.RobSlide))
        {
            playerAnimation.ClearPriority();
            if (isGunFire && playerController.isShootout)
            {
                SetAnimatorState(AnimationStateDefine.RobJunpDown);
            }
            else
            {
                SetAnimatorState(AnimationStateDefine.Falling);
            }
        }
        if (slideEffect != null)
            slideEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Airplane passes the guard whatever IsFlying is. Once IsFlying is set, every other trigger is
    /// dropped until OnSetAsHumanState, PrepareAnimation or Reset clears it.
    /// </summary>
    protected virtual void OnSetAsFlyState()
    {
        if ((IsDead) || (IsStop))
        {
            return;
        }
        if (_fly)
        {
            _fly.SetActive(true);
        }
        SetAnimatorState(AnimationStateDefine.Airplane);
        IsFlying = true;
    }

    /// <summary>
    /// Has no dead or stopped guard, so PrepareAnimation and Run can use it at any time. It also
    /// queues Airplane as the next clip.
    /// </summary>
    public void ForceFlyMode()
    {
        if (_fly)
        {
            _fly.SetActive(true);
        }
        SetAnimatorState(AnimationStateDefine.Airplane);
        playerAnimation.SetNext(AnimationStateDefine.Airplane);
        IsFlying = true;
    }

    /// <summary>
    /// IsFlying must be cleared before SetAnimatorState, or the guard would drop Running and
    /// Falling. The body transform is then restored to the ContentUpdated snapshot.
    /// </summary>
    protected virtual void OnSetAsHumanState()
    {
        if (GetStateActive())
        {
            return;
        }

        if (_fly)
        {
            _fly.SetActive(false);
        }
        playerAnimation.SetEmpty(false);
        IsFlying = false;
        if (playerController != null)
        {
            if (playerController.IsGrounded())
            {
                SetAnimatorState(AnimationStateDefine.Running);
            }
            else
            {
                SetAnimatorState(AnimationStateDefine.Falling);
            }
        }
        if (body != null)
        {
            body.localScale = localScale;
            body.localPosition = localPosotion;
            body.localRotation = localRotation;
        }
    }

    /// <summary>
    /// The down clip is queued even when SpringJump drops the trigger as too soon after the last
    /// one.
    /// </summary>
    protected virtual void BigSpringJump()
    {
        if (GetStateActive())
        {
            return;
        }
        SetWeaponModelActive(false);
        SpringJump(AnimationStateDefine.BigSpringJump);
        playerAnimation.SetNext(AnimationStateDefine.BigSpringJumpDown);
    }

    /// <summary>
    /// During gunfire it plays RobJump without the throttle, without queuing a down clip and
    /// without hiding the weapon.
    /// </summary>
    protected virtual void SmallSpringJump()
    {
        if (GetStateActive())
        {
            return;
        }
        if (isGunFire)
        {
            if (currentAnimationState != AnimationStateDefine.RobJump)
            {
                SetAnimatorState(AnimationStateDefine.RobJump);
            }
        }
        else
        {
            SpringJump(AnimationStateDefine.SmallSpringJump);
            playerAnimation.SetNext(AnimationStateDefine.SmallSpringJumpDown);
        }
    }

    protected virtual void SuperSpringJump()
    {
        if (GetStateActive())
        {
            return;
        }
        SetWeaponModelActive(false);
        SpringJump(AnimationStateDefine.SuperSpringJump);
        playerAnimation.SetNext(AnimationStateDefine.SuperSpringJumpDown);
    }

    /// <summary>
    /// Starts at 0, so the first spring jump passes as soon as Time.time exceeds 0.1.
    /// </summary>
    float lastSpringJumpTime;

    /// <summary>
    /// Spring triggers within 0.1 s of the last accepted one are dropped. Example: one accepted at
    /// 5.00 s, one at 5.05 s ignored, one at 5.12 s accepted.
    /// </summary>
    void SpringJump(AnimationStateDefine animationStateDefine)
    {
        if (Time.time - lastSpringJumpTime > 0.1f)
        {
            SetAnimatorState(animationStateDefine);
            lastSpringJumpTime = Time.time;
        }
    }

    /// <summary>
    /// phase is unused; every air attack plays the same clip and sound.
    /// </summary>
    protected virtual void OnAttackAir(int phase)
    {
        if (GetStateActive())
        {
            return;
        }
        OnAttackAnimation(AnimationStateDefine.AirAttack);
        PlayAudioEffect(PlayerAudioEvent.AIRATTACK);
    }

    /// <summary>
    /// Phases 0, 1 and 2 map to GroundAttack1 to GroundAttack3 with the same sound; any other phase
    /// is ignored. The plain GroundAttack state is never triggered here.
    /// </summary>
    protected virtual void OnAttackGround(int phase)
    {
        if (GetStateActive())
        {
            return;
        }

        switch (phase)
        {
            case 0:
                OnAttackAnimation(AnimationStateDefine.GroundAttack1);
                PlayAudioEffect(PlayerAudioEvent.GROUONDATTACK);
                break;
            case 1:
                OnAttackAnimation(AnimationStateDefine.GroundAttack2);
                PlayAudioEffect(PlayerAudioEvent.GROUONDATTACK);
                break;
            case 2:
                OnAttackAnimation(AnimationStateDefine.GroundAttack3);
                PlayAudioEffect(PlayerAudioEvent.GROUONDATTACK);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// phase is unused, as in OnAttackAir.
    /// </summary>
    protected virtual void OnAttackSliding(int phase)
    {
        if (GetStateActive())
        {
            return;
        }

        OnAttackAnimation(AnimationStateDefine.AttackSliding);
        PlayAudioEffect(PlayerAudioEvent.SILDERATTACK);
    }

    /// <summary>
    /// Level5 starts the screen-line camera effect and shows the speed child on the model; any
    /// other level stops both. The speed_change event is dispatched for every level, but not while
    /// dead or stopped.
    /// </summary>
    protected virtual void OnSpeedChange(SpeedLevel obj)
    {
        if (GetStateActive())
        {
            return;
        }
        if (obj == SpeedLevel.Level5)
        {
            _hightSpeedEffect = effectModule.PlayCameraEffect(EffectDefine.HighSpeedScreenLine, new Vector3(12, 2), CameraEffectDepthDefine.ObjectAndDecoration);
            if (_speed5Effect)
            {
                _speed5Effect.SetActive(true);
            }
        }
        else
        {
            if (_hightSpeedEffect)
            {
                _hightSpeedEffect.Stop();
            }
            if (_speed5Effect)
            {
                _speed5Effect.SetActive(false);
            }
        }
        var speedChangeEvent = new SpeedChangeEvent("speed_change", obj);
        GameManager.GetInstance().GetApplication().DispatchEvent(speedChangeEvent);
    }

    /// <summary>
    /// Empty hooks for subclasses; the base class does nothing on entering or leaving combat.
    /// </summary>
    protected virtual void OnEnterCombat(PlayerAttackState playerAttackState)
    {
    }

    protected virtual void OnExitCombat()
    {
    }

    /// <summary>
    /// Only sets the flag. The clip comes from the OnGround, OnAir or WhileSliding event that
    /// accompanies it.
    /// </summary>
    void OnGunFireStart()
    {
        isGunFire = true;
    }

    /// <summary>
    /// Routed through the attack path so that AttackFinish runs when the clip ends and returns to
    /// locomotion.
    /// </summary>
    private void OnGunFireStartOnGround()
    {
        OnAttackAnimation(AnimationStateDefine.RobRunning);
    }

    void OnGunFireStartOnAir()
    {
        OnAttackAnimation(AnimationStateDefine.AttackAirRob);
    }

    void OnGunFireStartWhileSliding()
    {
        OnAttackAnimation(AnimationStateDefine.RobSlide);
    }

    /// <summary>
    /// AttackFinish runs while isGunFire is still true; the flag is cleared only afterwards. While
    /// dead or stopped, AttackFinish returns at once, so the weapon stays as it was.
    /// </summary>
    void OnGunFireEnd()
    {
        AttackFinish();
        isGunFire = false;
    }

    /// <summary>
    /// Silently does nothing if the player or its weapon model is missing.
    /// </summary>
    void SetWeaponModelActive(bool value)
    {
        if (player != null && player.WeaponModel != null)
        {
            player.WeaponModel.SetActive(value);
        }
    }

    /// <summary>
    /// isFreeModeMoving is recorded before the grounded check, so movement that starts in the air
    /// is still remembered when an attack finishes on landing.
    /// </summary>
    protected virtual void OnFreeMove()
    {
        if (currentMode != LevelMode.Free) return;
        if (IsFlying) return;
        if (GetStateActive()) return;
        isFreeModeMoving = true;
        if (!playerController.IsGrounded()) return;
        SetWeaponModelActive(false);
        playerAnimation.SetEmpty(false);
        SetAnimatorState(AnimationStateDefine.Running);
    }

    /// <summary>
    /// Same guards as OnFreeMove. The moving flag is cleared even when airborne, and Idle is only
    /// played once grounded.
    /// </summary>
    protected virtual void OnFreeModeIdle()
    {
        if (currentMode != LevelMode.Free) return;
        if (IsFlying)
        {
            return;
        }

        if (GetStateActive())
        {
            return;
        }
        isFreeModeMoving = false;
        if (!playerController.IsGrounded())
        {
            return;
        }

        SetWeaponModelActive(false);
        playerAnimation.SetEmpty(false);
        SetAnimatorState(AnimationStateDefine.Idle);
    }
}
