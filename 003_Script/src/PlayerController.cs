/*
 * Drives the player character as a rigidbody-backed physics item. InitData builds the rigidbody,
 * colliders, layer masks and global physics timing, Begin unlocks the body, and Halt makes it
 * kinematic again and resets nearly all state flags. Each physics step FixedUpdate runs a fixed
 * sequence of checks: blink triggers, fall detection, rope grabbing and sliding, springs,
 * breakable stones, ground snapping, flight drag, then forward obstacles and movement. LateUpdate
 * clamps height and, in Parkour mode, places the visual body against the camera. Touch calls,
 * hotkey polling and the Free and Shooter handlers all feed the same shared flags, and levelMode
 * must be set with SetMode before Begin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using UnityEngine;
using Script.Manager.Config; 
using Script.Manager.Config.ConfigData;
using Script.Manager.Level;
using Script.Manager.Game;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using Script.Module.System;
using PhysicsProject;
using PhysicsProject.Scripts.Physics;
using Script.Manager.Object.ObjectLogic.UgcBlock;
using UgcCore.GameApplicationCore;

/// <summary>
/// The static instance is overwritten in every Awake, so with several controllers alive it refers
/// to whichever woke last. Horizontal movement is mostly done by writing transform.position
/// directly, with the rigidbody handling vertical motion and contacts. That is why the class also
/// measures its own velocity from displacement.
/// </summary>
public class PlayerController : PhysicsItemBase
{
    // Identification
    private const int kTeamId = 1; // (0 => 對手 1 => 己方)

    // Constants
    private const RigidbodyConstraints kDefaultRigidbodyConstraints = RigidbodyConstraints.FreezePositionX |
                                                                        RigidbodyConstraints.FreezeRotation |
                                                                        RigidbodyConstraints.FreezePositionZ;

    /// <summary>
    /// FreezeAll pins the body completely and is applied while rope-sliding, during the stay-on-air
    /// attack hold and in Shooter mode, where motion comes only from transform writes. The default
    /// set leaves only Y translation free, because X is moved by transform writes and Z and
    /// rotation stay locked.
    /// </summary>
    private const RigidbodyConstraints kSlidingRigidbodyConstraints = RigidbodyConstraints.FreezeAll;

    // Singleton Instance
    public static PlayerController instance;

    // General Settings
    [HideInInspector]
    public PhysicsPlayerSettings physicsPlayerSettings;
    /// <summary>
    /// Horizontal run speed in units per second, applied as speed × fixedDeltaTime × speedRate per
    /// step. The SpeedLevel setter, SetAbsoluteSpeed and the Free-mode code write it. In Free mode
    /// its sign carries the running direction, with negative meaning left.
    /// </summary>
    private float speed = 0f;
    /// <summary>
    /// Backing field for SpeedLevel. Assigning this field directly skips recomputing speed, so code
    /// that wants speed updated goes through the property.
    /// </summary>
    private SpeedLevel speedLevel;
    [HideInInspector]
    public bool shouldProcessHoverJump = false;
    /// <summary>
    /// Multiplier on speed used by Move, HandleOnFreeModeMove, Slide, the camera chase and
    /// GetCurrentRunSpeed. Halt and SetAbsoluteSpeed put it back to 1.
    /// </summary>
    private float speedRate = 1f;

    /// <summary>
    /// Doubles as a running flag. StartHoverJump only starts a loop when it is null and
    /// StopHoverJump nulls it, so repeated presses cannot stack two hover loops.
    /// </summary>
    private Coroutine hoverJumpRoutine;
    /// <summary>
    /// Each accepted swing stops and restarts both attackRoutine and attackPhaseTimerRoutine, so a
    /// new swing replaces the previous hit window and restarts the combo timer.
    /// </summary>
    private Coroutine attackRoutine;
    /// <summary>
    /// Nulled by the coroutine itself when the air hold ends naturally, and by
    /// ResetAttackingStayOnAirState when the hold is cut short.
    /// </summary>
    private Coroutine attackingStayOnAirRoutine;
    private Coroutine attackPhaseTimerRoutine;
    /// <summary>
    /// resetToDefaultMoveSpeedRoutine and deathAnimationCoroutine null themselves when they finish,
    /// and Halt stops and nulls them.
    /// </summary>
    private Coroutine resetToDefaultMoveSpeedRoutine;
    private Coroutine deathAnimationCoroutine;

    private readonly List<GameObject> guns = new List<GameObject>();

    /// <summary>
    /// False while an air hold is running or after one has been used. ResetAttackingStayOnAirState
    /// and every accepted jump set it back to true. A second air hold therefore waits for a jump, a
    /// spring, a slide end or Halt.
    /// </summary>
    private bool isOkToStayOnAirAttacking = true;
    /// <summary>
    /// Attack rate gate. StartAttack clears it, and the delayed Invoke of InvokeSetOkToAttack sets
    /// it again after attackInterval seconds.
    /// </summary>
    private bool isOkToAttack = true;

    private Rigidbody rb;

    /// <summary>
    /// Built in InitData from the Ground and "Ground &amp; Ignore CapsuleCast" layers. It is used
    /// by the jump, landing, ceiling, stone and Shooter collision checks.
    /// </summary>
    private LayerMask groundLayerMask;

    /// <summary>
    /// Every layer except Player, Ignore CapsuleCast, Ground &amp; Ignore CapsuleCast and Boss. It
    /// serves the forward obstacle capsules in FixedUpdate and the box ahead of a rope slide, so
    /// colliders on the excluded layers never stop the run.
    /// </summary>
    private LayerMask capsuleCastLayerMask;

    /// <summary>
    /// When InitData creates them, index 0 is a trigger and index 1 is the solid collider. Both are
    /// resized together, and index 0's height serves as the player height in the ray, box, ceiling
    /// and snapping math throughout.
    /// </summary>
    private CapsuleCollider[] capsuleColliders;
    /// <summary>
    /// Foot box 0.5 units high, created together with the capsules in InitData. It is enabled on
    /// ground contact in Parkour mode and disabled whenever the ground check fails.
    /// </summary>
    private BoxCollider boxCollider;

    /// <summary>
    /// Where the current fall began, with Vector3.zero marking that none is recorded. On landing
    /// the fall length is the rounded drop: a start at y 7.4 and a landing at 2.0 give
    /// RoundToInt(5.4) = 5.
    /// </summary>
    private Vector3 fallingStartPoint = Vector3.zero;

    private bool isGrounded = false;
    private bool isSliding = false;
    private bool isMove = false;
    private bool isIdle = false;
    private bool isFalling = false;
    private bool isSlidingJumping = false;

    private bool shouldApplyForce = false;

    private bool isFlying = false;

    private bool isCombat = false;

    private bool isJump = false;

    /// <summary>
    /// Combo index, where -1 means no combo is running. StartAttack pre-increments it modulo
    /// attackMaxPhase, so with attackMaxPhase 3 successive swings give 0, 1, 2, 0. ResetAttackPhase
    /// returns it to -1 after attackPhaseDuration without a new swing.
    /// </summary>
    private int attackPhase = -1;

    /// <summary>
    /// Set by Begin and cleared by Halt. While it is false, the physics step, LateUpdate body work,
    /// touch jumps, flying and hotkey attacks do nothing.
    /// </summary>
    private bool isStarted = false;

    /// <summary>
    /// Pause and Resume gate FixedUpdate and LateUpdate only after their mode hooks, so Free-mode
    /// camera work in those hooks still runs while paused.
    /// </summary>
    private bool isPaused = false;

    /// <summary>
    /// Set by OnEnterPlayState. The Free-mode camera hooks only move the camera while it is true.
    /// </summary>
    [HideInInspector]
    public bool isInView = false;

    /// <summary>
    /// Position at the previous physics step, paired with the current position to compute
    /// currentVelocity. Begin and AnimateDeath reset it so the first measurement after a teleport
    /// or launch is not a huge spike.
    /// </summary>
    private Vector3 previousPosition;

    /// <summary>
    /// Shared result buffer for every ray and box cast. It has 16 slots, so extra hits are dropped.
    /// Each call overwrites it, so hitBuffer[0] only means something right after the cast that
    /// filled it.
    /// </summary>
    private readonly RaycastHit[] hitBuffer = new RaycastHit[16];
    
    /// <summary>
    /// Shared buffer for every overlap query, with the same 16-slot limit and overwrite rule as
    /// hitBuffer.
    /// </summary>
    private readonly Collider[] colliderBuffer = new Collider[16];

    /// <summary>
    /// Measured displacement per fixed step, in units per second. Unlike rb.velocity, it includes
    /// the X motion done through transform writes, so landing, falling and Free-mode checks read it
    /// to tell whether the player actually moved.
    /// </summary>
    private Vector3 currentVelocity;

    /// <summary>
    /// Used in Parkour only. LateUpdate sets it when the player drops more than 0.25 units behind
    /// the camera's left view line. While it is set, FixedUpdate adds extra forward motion until
    /// the player passes a point just right of that line.
    /// </summary>
    private bool isChasingCamera = false;

    [SerializeField]
    private bool isDebug;

    /// <summary>
    /// Upper limit for the top of the player's capsule, enforced in LateUpdate. InitData takes it
    /// from the stage row count, and the debug path uses 1000.
    /// </summary>
    private float maxHeight;

    /// <summary>
    /// Visual model, moved and rotated separately from the physics root: pitch while flying, yaw
    /// for Free-mode facing, and an X offset for the Parkour camera lock. It must be set with
    /// SetBody before any state change that touches it.
    /// </summary>
    private GameObject body;

    /// <summary>
    /// Carries the drawn body position between LateUpdate calls while chasing the camera, so the
    /// body advances from where it was last drawn rather than from the lagging root.
    /// </summary>
    private Vector3 tmpBodyPosition;

    /// <summary>
    /// Added by EnterShootoutMode with this player's team id. Halt ceases fire and drops the
    /// reference.
    /// </summary>
    private PhysicsBulletSystem physicsBulletSystem;

    /// <summary>
    /// Notifications raised on state changes. onStartMoving passes the rounded fall length,
    /// onTakeDamage the damage type, and the attack events the combo phase.
    /// </summary>
    public Action onStartIdle;
    public Action onStartJumping;
    public Action onStartFalling;
    public Action<int> onStartMoving;
    public Action onStartSlide;
    public Action onEndSlide;
    public Action onSmallSpringJump;
    public Action onBigSpringJump;
    public Action onSuperSpringJump;
    public Action onSetAsFlyState;
    public Action onSetAsHumanState;
    public Action onProcessJump;
    public Action onJump;
    public Action<int> onAttackAir;
    public Action<int> onAttackGround;
    public Action<int> onAttackSliding;
    public Action onAttackFinish;
    public Action<SpeedLevel> onSpeedLevelChange;
    public Action onLanding;
    public Action onJumpPointJump;
    public Action<PlayerAttackState> onEnterCombatMode;
    public Action onExitCombatMode;
    public Action<int> onTakeDamage;
    public Action onEndPointTriggered;
    public Action onRevivePointTriggered;
    public Action onGunFireStart;
    public Action onGunFireStartOnGround;
    public Action onGunFireStartOnAir;
    public Action onGunFireStartWhileSliding;
    public Action onGunFireEnd;
    
    /// <summary>
    /// Blink items not yet reached, sorted by descending X in Begin so the leftmost item sits at
    /// the end, where HandleBlinkTriggers consumes it. Items added after Begin stay unsorted until
    /// the next Begin.
    /// </summary>
    private List<BlinkData> blinkQueue = new List<BlinkData>();
    /// <summary>
    /// Items already passed, kept so ClearBlinkQueue can restore their colors.
    /// </summary>
    private List<BlinkData> cachedBlinkQueue = new List<BlinkData>();


    
    /// <summary>
    /// One block that flashes when the player passes it: the trigger X, the flash duration, the two
    /// colors it swings between and the color to restore afterwards.
    /// </summary>
    public class BlinkData
    {
        public Vector3 position;
        public float duration;
        public Color defaultColor;
        public Color startColor;
        public Color endColor;
        public MeshRenderer meshRenderer;
        public MaterialPropertyBlock materialPropertyBlock;

        /// <summary>
        /// Reads and writes _Color on the shared material, which changes it for every renderer
        /// using that material. Only items built without a property block go through this path.
        /// </summary>
        public Color color 
        {
            get { return meshRenderer.sharedMaterial.GetColor("_Color"); }
            set { meshRenderer.sharedMaterial.SetColor("_Color", value); }
        }

        /// <summary>
        /// Per-renderer color held in the MaterialPropertyBlock. The setter re-applies the block
        /// because SetColor alone changes only the block object, not what the renderer draws.
        /// </summary>
        public Color blockColorProperty
        {
            get { return materialPropertyBlock.GetColor("_Color");}
            set
            {
                materialPropertyBlock.SetColor("_Color", value);
                meshRenderer.SetPropertyBlock(materialPropertyBlock);
            }
        }
    }
    
    /// <summary>
    /// Registers a block to flash when the player reaches it. SingleColor keeps colorA's hue and
    /// saturation and swaps only brightness: pure red (1,0,0,1) with brightnessA 0.5 gives start
    /// (0.5,0,0,1). MultiColor swings from colorA to colorB. Any other mode leaves both colors at
    /// default(Color), which is transparent black. The start color is applied at once, so blocks
    /// show it before the player arrives.
    /// </summary>
    public void AddBlinkItem(GameObject obj, ColorComponentData colorComponentData, BlinkComponentData blinkComponentData)
    {
        // The trigger X is the block position shifted by collideXOffset. The object needs a
        // MeshRenderer, since the trigger width and all color changes go through it.
        var item = new BlinkData()
        {
            position = obj.transform.position + new Vector3(blinkComponentData.collideXOffset, 0, 0),
            duration = blinkComponentData.collideBlinkDuration,
            defaultColor = colorComponentData.colorA,
            meshRenderer = obj.GetComponent<MeshRenderer>(),
            materialPropertyBlock = new MaterialPropertyBlock(),
        };
        
        if (colorComponentData.colorMode == ColorMode.SingleColor)
        {
            Color.RGBToHSV(colorComponentData.colorA, out var singleH, out var singleS, out var singleV);
            item.startColor = Color.HSVToRGB(singleH, singleS, colorComponentData.brightnessA);
            item.startColor.a = colorComponentData.colorA.a;
            Color.RGBToHSV(colorComponentData.colorA, out singleH, out singleS, out singleV);
            item.endColor = Color.HSVToRGB(singleH, singleS, colorComponentData.brightnessB);
            item.endColor.a = colorComponentData.colorA.a;
        }
        else if (colorComponentData.colorMode == ColorMode.MultiColor)
        {
            item.startColor = colorComponentData.colorA;
            item.endColor = colorComponentData.colorB;
        }

        blinkQueue.Add(item);
        item.blockColorProperty = item.startColor;
    }

    /// <summary>
    /// Legacy overload that creates no MaterialPropertyBlock, so Blink and ClearBlinkQueue use the
    /// shared-material color for these items. Brightness runs between blinkMinValue and
    /// blinkMaxValue with the hue, saturation and alpha of data.color.
    /// </summary>
    [Obsolete("Legacy method for old custom symbol blocks.")]
    public void AddBlinkItem(GameObject obj, CustomBlockData data)
    {
        var item = new BlinkData()
        {
            position = obj.transform.position + new Vector3(data.collideXOffset, 0, 0),
            duration = data.blinkDuration,
            defaultColor = data.color,
            meshRenderer = obj.GetComponent<MeshRenderer>()
        };
        Color.RGBToHSV(data.color, out var singleH, out var singleS, out var singleV);
        item.startColor = Color.HSVToRGB(singleH, singleS, data.blinkMinValue);
        item.startColor.a = data.color.a;
        Color.RGBToHSV(data.color, out singleH, out singleS, out singleV);
        item.endColor = Color.HSVToRGB(singleH, singleS, data.blinkMaxValue);
        item.endColor.a = data.color.a;
        blinkQueue.Add(item);
        item.color = item.startColor;
    }

    /// <summary>
    /// Descending order puts the smallest X last, so consuming from the end meets blocks in the
    /// order a right-running player reaches them.
    /// </summary>
    private void SortBlinkQueue()
    {
        blinkQueue = blinkQueue.OrderByDescending(arg => arg.position.x).ToList();
    }

    /// <summary>
    /// Walks from the end, which holds the leftmost block, and stops at the first block still
    /// ahead, relying on the sort. A passed block blinks only if the player is within half its
    /// renderer width past its trigger X; otherwise it is dropped silently. With trigger 10 and
    /// width 2, player X 9.9 stops the scan, 10.5 blinks and 11.2 skips. Either way the item moves
    /// to the cached list, and counting i down keeps the remaining indices valid after RemoveAt.
    /// </summary>
    private void HandleBlinkTriggers()
    {
        for(int i = blinkQueue.Count - 1; i > -1; i--)
        {
            if(transform.position.x < blinkQueue[i].position.x)
            {
                break;
            }

            if(transform.position.x > (blinkQueue[i].position.x) + blinkQueue[i].meshRenderer.bounds.size.x * 0.5f)
            {
                cachedBlinkQueue.Add(blinkQueue[i]);
                blinkQueue.RemoveAt(i);
            }
            else
            {
                cachedBlinkQueue.Add(blinkQueue[i]);
                Blink(blinkQueue[i]);
                blinkQueue.RemoveAt(i);
            } 
        }
    }

    /// <summary>
    /// Items with a property block go through blockColorProperty and legacy items through color.
    /// The string given to colorProp is the name of that BlinkData property. The call receives half
    /// the item's duration and two PingPong iterations.
    /// </summary>
    private void Blink(BlinkData blinkData)
    {
        if(blinkData.materialPropertyBlock != null)
        {
            Go.to(blinkData, blinkData.duration * 0.5f, new GoTweenConfig()
                .colorProp("blockColorProperty", blinkData.endColor, false)
                .setUpdateType(GoUpdateType.Update)
                .setIterations(2, GoLoopType.PingPong));
        }
        else
        {
            Go.to(blinkData, blinkData.duration * 0.5f, new GoTweenConfig()
                .colorProp("color", blinkData.endColor, false)
                .setUpdateType(GoUpdateType.Update)
                .setIterations(2, GoLoopType.PingPong));
        }
    }

    /// <summary>
    /// Restores the default color on every pending and passed item, then empties both lists. It
    /// runs on play entry, on quitting, and when the edit-play event reports false, so blocks are
    /// not left at a mid-flash color.
    /// </summary>
    private void ClearBlinkQueue()
    {
        if (blinkQueue.Count != 0)
        {
            blinkQueue.ForEach((obj) => {
                if(obj.materialPropertyBlock != null)
                    obj.blockColorProperty = obj.defaultColor;
                else
                    obj.color = obj.defaultColor;
            });
        }
        blinkQueue.Clear();

        if(cachedBlinkQueue.Count != 0)
        {
            cachedBlinkQueue.ForEach((obj) => {
                Go.killAllTweensWithTarget(obj);
                if (obj.materialPropertyBlock != null)
                    obj.blockColorProperty = obj.defaultColor;
                else
                    obj.color = obj.defaultColor;
            });
        }
        cachedBlinkQueue.Clear();
    }


    /// <summary>
    /// Setting a level recomputes speed from the settings. Reassigning the current level therefore
    /// restores the base speed after SetAbsoluteSpeed or Free-mode changes, which is how
    /// ResetToDefaultMoveSpeedRoutine works. speedRate is left untouched.
    /// </summary>
    public SpeedLevel SpeedLevel
    {
        get
        {
            return this.speedLevel;
        }

        set
        {
            this.speedLevel = value;
            this.speed = physicsPlayerSettings.GetSpeed((int)this.speedLevel);
            if (onSpeedLevelChange != null)
            {
                onSpeedLevelChange.Invoke(value);
            }
        }
    }

    /// <summary>
    /// Heights in world units. Jump turns them into a launch speed of sqrt(2·|g|·h).
    /// </summary>
    private float jumpHeight
    {
        get
        {
            return physicsPlayerSettings.jumpHeight;
        }
    }

    private float slidingJumpHeight
    {
        get
        {
            return physicsPlayerSettings.slidingJumpHeight;
        }
    }

    private float slideEndingOffset
    {
        get
        {
            return physicsPlayerSettings.slideEndingOffset;
        }
    }

    private UgcCore.GameApplicationCore.GameApplication gameApplication;

    /// <summary>
    /// Human simply means not flying; there is no third movement state.
    /// </summary>
    private bool isHuman
    {
        get
        {
            return !this.isFlying;
        }
    }

    /// <summary>
    /// True from EnterShootoutMode until ExitCombatMode, EnterCombatMode or Halt. While it is true,
    /// StartAttack fires the gun instead of swinging.
    /// </summary>
    public bool isShootout
    {
        get;
        private set;
    }

    /// <summary>
    /// Registers the instance and team data. The debug branch initialises from the serialized
    /// settings and uses this object as its own body, so play testing works without a spawn
    /// command. Even then the player stays idle until Begin.
    /// </summary>
    private void Awake()
    {
        instance = this;

        #region (編輯模式) 若實境遊戲中沒有指令生成 Player，Play 測試中仍需要使用
        if (this.isDebug)
        {
            InitData(this.physicsPlayerSettings);
            SetBody(this.gameObject);
            this.SpeedLevel = SpeedLevel.Level1;
            this.maxHeight = 1000f;
        }

        #endregion
        this.isAttackable = true;
        this.isDamageable = true;
        this.teamId = kTeamId;

        // The Player layer matters because capsuleCastLayerMask excludes it, so the player's own
        // colliders never count as obstacles.
        this.gameObject.tag = "Player";
        this.gameObject.layer = LayerMask.NameToLayer("Player");
    }

    /// <summary>
    /// Only stores the settings. InitData still has to run to build the body, masks and gravity
    /// from them.
    /// </summary>
    public void SetConfigData(PhysicsPlayerSettings physicsPlayerSettings)
    {
        this.physicsPlayerSettings = physicsPlayerSettings;
    }

    /// <summary>
    /// Must run before Begin, because it creates the rigidbody and colliders the rest of the class
    /// dereferences. It also changes global state for the whole scene: Physics.gravity, transform
    /// auto-sync, main camera occlusion culling and the time step.
    /// </summary>
    public void InitData(PhysicsPlayerSettings physicsPlayerSettingsData)
    {
        // Auto-sync makes physics queries see transform writes at once. The class moves the player
        // by setting transform.position and then casts from the new position in the same step.
        Physics.autoSyncTransforms = true;
        Camera.main.useOcclusionCulling = true;
        // 120 physics steps per second, so every per-step distance here is value × 1/120; speed 6
        // moves 0.05 units a step. maximumDeltaTime 0.05 caps how much time one slow frame may
        // catch up.
        Time.fixedDeltaTime = 1f/120f;
        Time.maximumDeltaTime = 0.05f;

        this.physicsPlayerSettings = physicsPlayerSettingsData;

        this.gameApplication = GameManager.GetInstance().GetApplication();
        if (this.gameApplication != null)
        {
            // Without an application, maxHeight keeps its previous value.
            this.maxHeight = this.gameApplication.GameApplicationConfig.StageConfigData.RowCount;
        }

        this.motionTrail = this.gameObject.AddComponent<MotionTrail>();
        this.motionTrail.enabled = false;


        // Gravity is global. Switching between flying and human states changes Physics.gravity,
        // which every rigidbody in the scene feels.
        this.SetGravity(this.physicsPlayerSettings.gravity.y);
        this.groundLayerMask.value = 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("Ground & Ignore CapsuleCast");

        this.capsuleCastLayerMask.value = ~(1 << LayerMask.NameToLayer("Player") |
                                            1 << LayerMask.NameToLayer("Ignore CapsuleCast") |
                                            1 << LayerMask.NameToLayer("Ground & Ignore CapsuleCast") | 
                                            1 << LayerMask.NameToLayer("Boss"));

        // An existing Rigidbody is kept with its own settings. Only a newly added one gets
        // interpolation, the default constraints and a zero sleep threshold, so it is not put to
        // sleep while resting.
        rb = this.GetComponent<Rigidbody>();
        if (rb == null)
        {
            rb = this.gameObject.AddComponent<Rigidbody>();
            rb.interpolation = RigidbodyInterpolation.Interpolate;
            rb.collisionDetectionMode = CollisionDetectionMode.Discrete;
            rb.constraints = kDefaultRigidbodyConstraints;
            rb.sleepThreshold = 0f;
        }

        // Colliders are built only when the object has no capsule yet. Otherwise the existing
        // capsules are reused as found, and no box collider is created here.
        if (this.GetComponents<CapsuleCollider>().Length == 0)
        {
            capsuleColliders = new CapsuleCollider[2];
            capsuleColliders[0] = this.gameObject.AddComponent<CapsuleCollider>();
            capsuleColliders[1] = this.gameObject.AddComponent<CapsuleCollider>();
            this.capsuleColliders[0].isTrigger = true;
            this.capsuleColliders[1].isTrigger = false;

            boxCollider = this.gameObject.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(1f, 0.5f, 1f);

            // Chained assignment puts the controller's default physic material on the box and then
            // on both capsules.
            var temp = this.boxCollider.sharedMaterial = PhysicsController.instance.defaultPhysicMaterial;
            this.capsuleColliders[1].sharedMaterial = temp;
            this.capsuleColliders[0].sharedMaterial = temp;

            SetAsHumanoidCollider();
        }
        else
        {
            this.capsuleColliders = this.GetComponents<CapsuleCollider>();
        }

        // Halt leaves the rigidbody kinematic and isStarted false until Begin. The level event
        // handlers are added on every call.
        Halt();
        LevelManager.GetInstance().LevelPassEvent += this.HandleOnLevelPass;
        LevelManager.GetInstance().LevelEditQuitEvent += this.HandleOnQuitGaming;
        LevelManager.GetInstance().LevelPlayQuitEvent += this.HandleOnQuitGaming;
        LevelManager.GetInstance().LevelEditPlayEvent += this.HandleLevelEditPlayEvent;
    }

    /// <summary>
    /// Both capsules get the human size, and the foot box is lowered so its bottom meets the
    /// capsule bottom. Height 2 and box height 0.5 give a center y of -1 + 0.25 = -0.75, so the box
    /// spans -1 to -0.5.
    /// </summary>
    public void SetAsHumanoidCollider()
    {
        this.capsuleColliders[0].center = capsuleColliders[1].center = Vector3.zero;
        this.capsuleColliders[0].radius = capsuleColliders[1].radius = this.physicsPlayerSettings.radius;
        this.capsuleColliders[0].height = capsuleColliders[1].height = this.physicsPlayerSettings.height;
        this.boxCollider.center = new Vector3(0f, -capsuleColliders[0].height / 2f + this.boxCollider.size.y * 0.5f, 0f);
    }

    /// <summary>
    /// Same layout as the human collider, but using flyRadius and flyHeight.
    /// </summary>
    private void SetAsFlyCollider()
    {
        this.capsuleColliders[0].center = capsuleColliders[1].center = Vector3.zero;
        this.capsuleColliders[0].radius = capsuleColliders[1].radius = this.physicsPlayerSettings.flyRadius;
        this.capsuleColliders[0].height = capsuleColliders[1].height = this.physicsPlayerSettings.flyHeight;
        this.boxCollider.center = new Vector3(0f, -capsuleColliders[0].height / 2f + this.boxCollider.size.y * 0.5f, 0f);
    }

    /// <summary>
    /// Resets to a human, non-blinking state and stops every coroutine on this component before the
    /// run. Free mode attaches the camera. Shooter mode defers ForceFlyMode on the current player
    /// to the end of the frame, which starts after the StopAllCoroutines call above and so survives
    /// it.
    /// </summary>
    public void OnEnterPlayState()
    {
        SetAsHumanoidState();
        this.StopAllCoroutines();

        ClearBlinkQueue();

        isJump = false;
        isInView = true;

        if (capsuleColliders.Length != 0)
        {
            this.capsuleColliders[0].enabled = this.capsuleColliders[1].enabled = true;
        }

        switch (this.levelMode)
        {
            case LevelMode.Free:
                this.FreeModeCameraStartFollow();
                break;
            case LevelMode.Shooter:
                this.WaitForEndOfFrameToExecute(Player.CurrentPlayer.ForceFlyMode);
                break;
        }
    }

    private float cameraOffset = 0f;

    /// <summary>
    /// Distance from the camera center to where the player is held: half the view width minus
    /// TriggerCameraMoveOffset. A view 20 wide with an offset of 4 gives 6, so LateUpdate keeps the
    /// body about 6 units left of the camera center.
    /// </summary>
    private void CalcCameraOffset()
    {
        var center = DataConfigManager.GetInstance().GetConfigData<StageConfigData>("stage_data").TriggerCameraMoveOffset;
        var viewSize = GameManager.GetInstance().GetApplication().AppCamera.GetViewSize();
        this.cameraOffset = viewSize.x * 0.5f - center;
    }

    /// <summary>
    /// Starts the run and requires InitData to have run first. Sorting the blink queue and
    /// resetting previousPosition here lets the first trigger scan and velocity measurement start
    /// clean. The mode switch then applies the Free or Shooter setup.
    /// </summary>
    public void Begin()
    {
        this.SortBlinkQueue();
        this.isMove = true;
        this.rb.isKinematic = false;
        this.isStarted = true;
        this.isFlying = false;
        this.isPaused = false;

        this.shouldApplyForce = false;

        this.previousPosition = this.transform.position;
        this.CalcCameraOffset();

        switch (this.levelMode)
        {
            case LevelMode.Free:
                this.SetAsFreeMode();
                break;
            case LevelMode.Shooter:
                this.SetAsSpaceShooterMode();
                break;
        }
    }

    /// <summary>
    /// Ignored before Begin or when already flying. It switches gravity and colliders to flight
    /// values. If the finger is already down, it keeps pushing as thrust in FixedUpdate.
    /// </summary>
    public void StartFly()
    {
        if (this.isFlying || !this.isStarted)
        {
            return;
        }

        this.SetGravity(this.physicsPlayerSettings.flyGravity.y);
        this.StopHoverJump();
        this.SetAsFlyCollider();
        this.isFlying = true;

        if (isFingerDown)
        {
            this.shouldApplyForce = true;
        }

        if (this.onSetAsFlyState != null)
        {
            this.onSetAsFlyState.Invoke();
        }
    }

    /// <summary>
    /// Leaves flight by levelling the body pitch, restoring normal gravity and human colliders, and
    /// forgetting the fall start. If the finger is still down and hover jumping is on, the hover
    /// loop resumes. Does nothing when already human.
    /// </summary>
    public void SetAsHumanoidState()
    {
        if (this.isHuman)
        {
            return;
        }

        var value = this.body.transform.localEulerAngles;
        value.x = 0f;
        this.body.transform.localEulerAngles = value;

        this.shouldApplyForce = false;
        this.SetGravity(this.physicsPlayerSettings.gravity.y);
        this.SetAsHumanoidCollider();
        this.fallingStartPoint = Vector3.zero;
        this.isFlying = false;

        if (this.isFingerDown && this.shouldProcessHoverJump)
        {
            StartHoverJump();
        }

        if (this.onSetAsHumanState != null)
        {
            this.onSetAsHumanState.Invoke();
        }
    }

    /// <summary>
    /// Parameterless form for callers without a screen point; the handlers do not use the point.
    /// </summary>
    public void OnTouchDown()
    {
        this.OnTouchDown(Vector2.zero);
    }

    public void OnTouchUp()
    {
        this.OnTouchUp(Vector2.zero);
    }

    /// <summary>
    /// Ignored in Shooter mode, which reads keys instead. When flying, holding gives thrust each
    /// step. When human, a press starts the hover loop or makes one jump attempt.
    /// </summary>
    public void OnTouchDown(Vector2 point)
    {
        if (this.levelMode == LevelMode.Shooter) return;

        if (isFlying)
        {
            this.isFingerDown = true;
            this.shouldApplyForce = true;
        }
        else
        {
            if (this.shouldProcessHoverJump)
            {
                this.StartHoverJump();
            }
            else
            {
                this.ProcessJump(false);
            }

            this.isFingerDown = true;
        }
    }

    /// <summary>
    /// Release stops thrust and any hover loop. It is also ignored in Shooter mode.
    /// </summary>
    public void OnTouchUp(Vector2 point)
    {
        if (this.levelMode == LevelMode.Shooter) return;

        this.isFingerDown = false;
        this.shouldApplyForce = false;
        this.StopHoverJump();
    }

    /// <summary>
    /// In shootout this fires the gun. In sword combat a press can also start an air hold when
    /// airborne and not sliding. Outside both modes it does nothing.
    /// </summary>
    public void StartAttack()
    {
        if (this.isShootout)
        {
            this.GunFire();
            return;
        }
        if (this.isCombat)
        {
            // Stay on the air
            if (this.isOkToStayOnAirAttacking && !this.isGrounded && !this.isSliding)
            {
                // The air hold freezes the body for onAirSpan seconds.
                float onAirSpan = physicsPlayerSettings.onAirSpan;
                this.attackingStayOnAirRoutine = this.StartCoroutine(this.AttackingStayOnAirRoutine(onAirSpan));
            }

            // Only one swing is accepted per attackInterval; presses in between skip this block.
            if (isOkToAttack)
            {
                isOkToAttack = false;
                if (attackRoutine != null)
                {
                    this.StopCoroutine(this.attackRoutine);
                }

                if (attackPhaseTimerRoutine != null)
                {
                    this.StopCoroutine(this.attackPhaseTimerRoutine);
                }

                // Pre-increment then modulo, so from -1 the first swing is phase 0.
                this.attackPhase = ++attackPhase % physicsPlayerSettings.attackMaxPhase;

                // Restarting Attack resets the hit window even if the previous window was still
                // running.
                this.attackRoutine = this.StartCoroutine(Attack(physicsPlayerSettings.attackSustain));
                this.attackPhaseTimerRoutine = this.StartCoroutine(ResetAttackPhase());

                // Invoke works by method name, so renaming InvokeSetOkToAttack leaves the gate
                // closed for good.
                this.Invoke("InvokeSetOkToAttack", physicsPlayerSettings.attackInterval);
                // The event is chosen from the state at press time, checking sliding first, then
                // grounded, then air.
                if (isSliding)
                {
                    if (onAttackSliding != null)
                    {
                        onAttackSliding.Invoke(attackPhase);
                    }
                }
                else if (this.isGrounded)
                {
                    if (this.onAttackGround != null)
                    {
                        this.onAttackGround.Invoke(attackPhase);
                    }
                }
                else
                {
                    if (this.onAttackAir != null)
                    {
                        this.onAttackAir.Invoke(attackPhase);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each accepted swing restarts this timer, so the combo resets only after attackPhaseDuration
    /// seconds with no swing.
    /// </summary>
    IEnumerator ResetAttackPhase()
    {
        yield return new WaitForSeconds(physicsPlayerSettings.attackPhaseDuration);
        this.attackPhase = -1;
    }

    void InvokeSetOkToAttack()
    {
        isOkToAttack = true;
    }

    /// <summary>
    /// Ends the air hold early and restores the default constraints. Halt, EndSlide and the spring
    /// checks call it, so a bounce or a slide end is not left pinned.
    /// </summary>
    public void ResetAttackingStayOnAirState()
    {
        if(attackingStayOnAirRoutine != null)
        {
            this.StopCoroutine(this.attackingStayOnAirRoutine);
            this.attackingStayOnAirRoutine = null;
        }
        isOkToStayOnAirAttacking = true;
        this.rb.constraints = kDefaultRigidbodyConstraints;
    }

    /// <summary>
    /// Pins the body with FreezeAll and counts fixed-step time until it exceeds onAirSpan. Clearing
    /// currentRopeCollider lets the same rope be grabbed again after the hold. On exit the
    /// constraints return to default unless a slide has started meanwhile, since a slide keeps its
    /// own FreezeAll.
    /// </summary>
    IEnumerator AttackingStayOnAirRoutine(float onAirSpan)
    {
        this.currentRopeCollider = null;              

        isOkToStayOnAirAttacking = false;
        float time = 0f;

        var fixedUpdate = new WaitForFixedUpdate();
        this.rb.constraints = kSlidingRigidbodyConstraints;
        while (true)
        {
            if (time > onAirSpan)
            {
                break;
            }
            time += Time.fixedDeltaTime;
            yield return fixedUpdate;
        }

        if (!this.isSliding)
        {
            this.rb.constraints = kDefaultRigidbodyConstraints;
        }

        this.attackingStayOnAirRoutine = null;
    }

    /// <summary>
    /// The sword's hit window. On every physics step for attackSustain seconds it overlaps a box at
    /// combatAreaOffset and calls TakeDamage on each other PhysicsItemBase found that is attackable
    /// or damageable. A target inside the box is hit once per step, about 30 times for a sustain of
    /// 0.25 at 120 steps per second. After the window it raises onAttackFinish once and hides the
    /// debug area.
    /// </summary>
    IEnumerator Attack(float attackSustain)
    {
        float time = 0f;
        bool isCallbackCalled = false;
        var fixedUpdate = new WaitForFixedUpdate();
        while (true)
        {
            if (time < attackSustain)
            {
                // Attacking Area Detection
                var offset = new Vector3(physicsPlayerSettings.combatAreaOffset.x, physicsPlayerSettings.combatAreaOffset.y, 0f);
                // In Free mode the offset is mirrored to the facing side.
                if (levelMode == LevelMode.Free)
                {
                    offset.x *= this.GetFreeModePlayerDirection();
                }
                // Half extents come from combatAreaSize, with a half depth of 0.5.
                Vector3 size = new Vector3(physicsPlayerSettings.combatAreaSize.x * 0.5f, physicsPlayerSettings.combatAreaSize.y * 0.5f, 0.5f);
                // Trigger colliders are ignored, and at most 16 colliders are examined.
                int count = Physics.OverlapBoxNonAlloc(this.transform.position + offset, size, colliderBuffer, Quaternion.identity, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);

                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        // The obj != this test keeps the player from hitting itself.
                        var obj = colliderBuffer[i].GetComponent<PhysicsItemBase>();
                        if (obj != null && obj != this)
                        {
                            if (obj.isAttackable || obj.isDamageable)
                            {
                                obj.TakeDamage();
                            }
                        }
                    }
                }

                if (PhysicsController.instance.showAttackArea)
                {
                    PhysicsController.instance.ShowAttackArea(this.transform.position + offset, size);
                }
            }
            else
            {
                if (isCallbackCalled == false)
                {
                    isCallbackCalled = true;
                    if (onAttackFinish != null)
                    {
                        onAttackFinish.Invoke();
                    }
                    PhysicsController.instance.HideAttackArea();
                }

                break;
            }

            time += Time.fixedDeltaTime;
            yield return fixedUpdate;
        }
    }

    void StartHoverJump()
    {
        if (this.hoverJumpRoutine == null)
        {
            this.hoverJumpRoutine = this.StartCoroutine(this.ProcessHoverJump());
        }
    }

    void StopHoverJump()
    {
        if (this.hoverJumpRoutine != null)
        {
            this.StopCoroutine(this.hoverJumpRoutine);
            this.hoverJumpRoutine = null;
        }
    }

    /// <summary>
    /// ForceMode.Force applies power as a continuous force, so its effect is scaled by the fixed
    /// step and divided by the body's mass.
    /// </summary>
    void ApplyForce(float power)
    {
        this.rb.AddForce(Vector3.up * power, ForceMode.Force);
    }

    /// <summary>
    /// While true, the hover loop skips its jump attempts. EndSlide, Halt and IgnoreJumpCoroutine
    /// clear it.
    /// </summary>
    bool ignoreNextFrameHoverJump = false;

    /// <summary>
    /// Tries a precise jump on every physics step until stopped, so a held touch jumps again on the
    /// first step the ground checks succeed after landing.
    /// </summary>
    IEnumerator ProcessHoverJump()
    {
        var fixedUpdate = new WaitForFixedUpdate();

        while (true)
        {
            if (!ignoreNextFrameHoverJump)
            {
                this.ProcessJump(true);
            }

            yield return fixedUpdate;
        }
    }

    /// <summary>
    /// Decides whether a jump is allowed and performs it. Precise mode accepts a ground ray just
    /// past the capsule bottom with the body nearly at rest; failing that, a box below and behind
    /// the center; failing that, a moving, active platform within 1 unit while vertical speed is
    /// under 5. A single press accepts any ground hit within 1 unit below with vertical speed under
    /// 5. Free mode replaces all of these with its own box cast. Sliding, the slide-ending window
    /// or a jump point also permit the jump.
    /// </summary>
    void ProcessJump(bool shouldDoPrecisely = false)
    {

        if (!isStarted)
        {
            return;
        }

        if (onProcessJump != null)
        {
            onProcessJump.Invoke();
        }

        bool isCandidateToJump = false;

        if (shouldDoPrecisely)
        {
            // The capsule bottom is half the height below the center, so 0.501 × height reaches
            // just past it. sqrMagnitude < 0.001 means total speed under about 0.032.
            if (Physics.RaycastNonAlloc(this.transform.position, Vector3.down, this.hitBuffer, this.capsuleColliders[0].height * 0.501f, groundLayerMask.value, QueryTriggerInteraction.Ignore) > 0)
            {
                isCandidateToJump = this.rb.velocity.sqrMagnitude < 0.001f;
            }

            if (!isCandidateToJump)
            {
                // Box centered 0.3 left and 0.25 below the center with half extents 0.3 and 0.25,
                // so it covers the rear half of the feet, cast 0.501 down.
                Vector3 origin = this.transform.position + new Vector3(-0.3f, -0.25f, 0f);
                Vector3 half = new Vector3(0.3f, 0.25f, 0.5f);
                isCandidateToJump = Physics.BoxCastNonAlloc(origin, half, Vector3.down, this.hitBuffer, Quaternion.identity, 0.501f, groundLayerMask.value, QueryTriggerInteraction.Ignore) > 0;
            }

            if (!isCandidateToJump)
            {
                // check platform
                Vector3 origin = this.transform.position + new Vector3(0f, -0.25f, 0f);
                Vector3 half = new Vector3(0.75f, 0.25f, 0.5f);
                // The cast distance is unlimited, but a platform counts only when its hit is
                // closer than 1 unit. This cast passes no trigger setting, so the query default
                // applies.
                int count = Physics.BoxCastNonAlloc(origin, half, Vector3.down, this.hitBuffer, Quaternion.identity, Mathf.Infinity, groundLayerMask.value);
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        var hit = this.hitBuffer[i];
                        var platform = hit.collider.GetComponent<PhysicsItemPlatform>();
                        if (platform != null && platform.isMoveable && platform.isActive && hit.distance < 1f && this.rb.velocity.y < 5f)
                        {
                            isCandidateToJump = true;
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // check platform
            Vector3 origin = this.transform.position + new Vector3(0f, -0.25f, 0f);
            Vector3 half = new Vector3(0.75f, 0.25f, 0.5f);
            int count = Physics.BoxCastNonAlloc(origin, half, Vector3.down, this.hitBuffer, Quaternion.identity, Mathf.Infinity, groundLayerMask.value);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // The flag is recomputed for each hit, and the loop stops at the first one
                    // that qualifies.
                    isCandidateToJump = this.rb.velocity.y < 5f && this.hitBuffer[i].distance < 1f;
                    if (isCandidateToJump) break;
                }
            }

        }
        // Free mode discards the earlier result entirely and uses a box 0.9 wide cast 0.51 down.
        if (this.levelMode == LevelMode.Free)
        {
            Vector3 origin = this.transform.position + new Vector3(0f, -0.25f, 0f);
            Vector3 half = new Vector3(0.45f, 0.25f, 0.5f);
            isCandidateToJump = Physics.BoxCastNonAlloc(origin, half, Vector3.down, this.hitBuffer, Quaternion.identity, 0.51f, groundLayerMask.value) > 0;
        }

        if (isCandidateToJump || isSliding || this.allowSlideEndingJump || this.allowJumpPointJump)
        {
            // jump!
            this.rb.constraints = kDefaultRigidbodyConstraints;
            this.isFalling = false;
            this.allowJumpPointJump = false;
            this.isJump = true;
            this.isOkToStayOnAirAttacking = true;
            // isJump stays true for one frame so the ground check in FixedUpdate does not snap the
            // player back down on takeoff.
            this.StartCoroutine(this.ScheduleToResetJumpState());

            // A jump off a rope ends the slide and uses slidingJumpHeight. In Free mode
            // isFreeModeSlidingJumping makes HandleOnFreeModeJump restore the default speed.
            if (isSliding || this.allowSlideEndingJump)
            {
                this.isSliding = false;
                this.isSlidingJumping = true;
                this.allowSlideEndingJump = false;
                this.isMove = true;

                if (this.levelMode == LevelMode.Free)
                {
                    this.isFreeModeSlidingJumping = true;
                }

                if (this.onEndSlide != null)
                {
                    onEndSlide.Invoke();
                }

                this.transform.rotation = Quaternion.identity;
                Jump(slidingJumpHeight);
            }
            else
            {
                Jump(jumpHeight);
            }
            InvokeOnStartJumping();
        }
    }

    /// <summary>
    /// Overwrites the whole velocity, so any X or Z component is dropped. The launch speed is
    /// sqrt(-2·g·h) for the current global gravity: g = -20 and h = 2 give sqrt(80) ≈ 8.94 upward,
    /// which peaks at height 2 under that gravity.
    /// </summary>
    public void Jump(float jumpPower)
    {
        if (this.onJump != null)
        {
            this.onJump.Invoke();
        }

        if (this.levelMode == LevelMode.Free)
        {
            this.HandleOnFreeModeJump();
        }
        rb.velocity = new Vector3(0f, Mathf.Sqrt(-2f * Physics.gravity.y * jumpPower), 0f);
    }

    /// <summary>
    /// Waits one rendered frame, not one physics step; at 120 Hz several physics steps can run
    /// within it.
    /// </summary>
    IEnumerator ScheduleToResetJumpState()
    {
        yield return null;
        this.isJump = false;
    }

    /// <summary>
    /// Set from outside. It lets the next ProcessJump succeed without ground contact, and the jump
    /// then clears it.
    /// </summary>
    public void SetJumpPointJumpState(bool val)
    {
        this.allowJumpPointJump = val;
    }



    /// <summary>
    /// allowSlideEndingJump is a short window after sliding past a rope end. It is cleared by a
    /// jump, a landing, Halt or the delayed ResetSlideEndingJumpStatus.
    /// </summary>
    private bool allowSlideEndingJump = false,
                    allowJumpPointJump = false;

    /// <summary>
    /// Displacement over one fixed step; moving 0.05 units in 1/120 s gives 6 units per second.
    /// </summary>
    private Vector3 CalcVelocity(Vector3 current, Vector3 previous)
    {
        return (current - previous) / Time.fixedDeltaTime;
    }

    /// <summary>
    /// Explicit Euler prediction over length steps from currentVelocity under the global gravity,
    /// ignoring collisions and constraints.
    /// </summary>
    private Vector3 CalcPredictedPosition(int length)
    {
        var v = this.currentVelocity;
        var p = this.transform.position;
        for (int i = 0; i < length; i++)
        {
            v += Physics.gravity * Time.fixedDeltaTime;
            p += v * Time.fixedDeltaTime;
        }

        return p;
    }

    private void PredictSlide()
    {
        var predictedPosition = CalcPredictedPosition(3);
    }

    /// <summary>
    /// The order matters. Blink triggers and the velocity measurement come first, and Shooter mode
    /// stops there. Then come fall detection, rope grabbing, sliding, springs (which may end the
    /// step), breakable stones, and ground snapping (which may end the step during a slide). Last
    /// are thrust, drag or the fall-speed cap, and the forward probes and movement. Free-mode
    /// camera work runs before the started/paused gate.
    /// </summary>
    private void FixedUpdate()
    {
        if (this.levelMode == LevelMode.Free)
        {
            this.HandleOnFreeModeFixedUpdate();
        }

        if (!isStarted || isPaused)
        {
            return;
        }

        // Blink triggers use the position reached in the previous step, before this step moves the
        // player.
        HandleBlinkTriggers();

        currentVelocity = CalcVelocity(this.transform.position, this.previousPosition);
        previousPosition = this.transform.position;

        if (levelMode == LevelMode.Shooter)
        {
            this.HandleOnShooterModeMove();
            return;
        }

        // If fall
        if (this.rb.velocity.y < 0f && !isFalling && !this.isGrounded)
        {
            // End rope states
            isSlidingJumping = false;

            // Check platform while falling
            if (Physics.RaycastNonAlloc(this.transform.position, Vector3.down, this.hitBuffer, this.capsuleColliders[0].height * 0.75f, groundLayerMask.value) == 0
                || this.hitBuffer[0].collider.GetComponent<PhysicsItemPlatform>() == null)
            {
                // The fall event fires only when the first buffered hit within 0.75 height below
                // is missing or is not a platform. Free mode also requires the measured position
                // to be moving down.
                if (this.levelMode == LevelMode.Free)
                {
                    if (this.currentVelocity.y < 0f)
                    {
                        this.Falling();
                    }
                }
                else
                {
                    this.Falling();
                }
            }
        }

        // Get fall height effect
        if (this.rb.velocity.y < 0f && fallingStartPoint == Vector3.zero)
        {
            // A fall start is recorded once per descent when vertical velocity turns negative,
            // except while sliding. Rising clears it, so the fall length measures only the final
            // descent.
            if (!this.isSliding)
            {
                this.fallingStartPoint = this.transform.position;
            }
        }
        else if (this.rb.velocity.y > 0f)
        {
            fallingStartPoint = Vector3.zero;
        }


        // Rope grabbing is skipped while sliding and during ignoreRope after an inverse-spring
        // bounce.
        if (!this.isSliding && !ignoreRope)
        {
            if (this.isGrounded)
            {
                var origin = this.transform.position;
                // On the ground, a rope counts when the upward ray meets the Rope layer between 1
                // and 1.333 units above the center and it is not the rope just left; the player
                // then attaches at once.
                if ((Physics.RaycastNonAlloc(origin, this.transform.up, hitBuffer, Mathf.Infinity, 1 << LayerMask.NameToLayer("Rope")) > 0) &&
                    hitBuffer[0].distance > 1f && hitBuffer[0].distance < 1.333f
                    && hitBuffer[0].collider != currentRopeCollider)
                {
                    this.currentRopeCollider = hitBuffer[0].collider;
                    this.StartSlide(hitBuffer[0]);
                }
            }
            else
            {
                // In the air, the head position one step ahead (center plus half height) is
                // compared with where an upward ray meets a rope. The ray starts 0.5 above the
                // center and reaches 0.6 plus one step's travel.
                var futurePos = this.transform.position + currentVelocity * Time.fixedDeltaTime;
                var distanceVal = (futurePos - this.transform.position).magnitude;
                futurePos.y += capsuleColliders[0].height * 0.5f;

                var origin = this.transform.position + new Vector3(0f, 0.5f, 0f);
                var distance = 0.6f + distanceVal;
                if (Physics.RaycastNonAlloc(origin, this.transform.up, this.hitBuffer, distance, 1 << LayerMask.NameToLayer("Rope")) > 0)
                {
                    // Moving up, the slide starts once the predicted head reaches or passes the
                    // rope; moving down, once it is at or below it. currentRopeCollider blocks
                    // re-grabbing the collider just left.
                    if (this.rb.velocity.y > 0)
                    {
                        if ((futurePos.y > hitBuffer[0].point.y || Mathf.Approximately(futurePos.y, hitBuffer[0].point.y))
                            && this.hitBuffer[0].collider != this.currentRopeCollider)
                        {
                            this.currentRopeCollider = hitBuffer[0].collider;
                            this.StartSlide(hitBuffer[0]);
                        }
                    }
                    else if ((futurePos.y < hitBuffer[0].point.y || Mathf.Approximately(futurePos.y, hitBuffer[0].point.y))
                        && this.hitBuffer[0].collider != this.currentRopeCollider)
                    {
                        this.currentRopeCollider = hitBuffer[0].collider;
                        this.StartSlide(hitBuffer[0]);
                    }
                }
            }
        }


        if (isSliding)
        {
            this.Slide();
        }

        // Stays true unless a normal, non-inverse spring is touched. The inverse-spring check
        // below runs only in that case, so one step bounces off at most one kind.
        bool isHittingSpringPawn = true;

        int hitCount;

        // Spring pawn check. Layer = Spring
        hitCount = Physics.OverlapSphereNonAlloc(this.transform.position + new Vector3(0f, -0.5f, 0f), 0.5f, colliderBuffer, 1 << LayerMask.NameToLayer("Spring"));
        if (hitCount > 0)
        {
            for (int i = 0; i < hitCount; i++)
            {
                var spring = colliderBuffer[i].GetComponent<PhysicsItemSpring>();

                // A normal spring first cancels any air hold so the bounce is not pinned. If
                // sliding, the slide ends and the rest of the step is skipped after the bounce.
                if (!spring.physicsSpringSettings.isInverse)
                {
                    isHittingSpringPawn = false;
                    this.ResetAttackingStayOnAirState();
                    if (this.isSliding)
                    {
                        this.EndSlide();
                        this.isSlidingJumping = true;
                        spring.Bounce(this);
                        return;
                    }
                    else
                    {
                        spring.Bounce(this);
                    }
                }
            }
        }

        // Inverse springs are found with a capsule spanning 0.5 above and below the center, so
        // contact anywhere along the body counts.
        if (isHittingSpringPawn)
        {
            // Spring pawn check. Layer = Spring
            Vector3 end = this.transform.position + new Vector3(0f, 0.5f, 0f);
            Vector3 start = this.transform.position + new Vector3(0f, -0.5f, 0f);
            hitCount = Physics.OverlapCapsuleNonAlloc(end, start, 0.5f, colliderBuffer, 1 << LayerMask.NameToLayer("Spring"));
            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount; i++)
                {
                    var spring = colliderBuffer[i].GetComponent<PhysicsItemSpring>();

                    if (spring.physicsSpringSettings.isInverse)
                    {
                        this.ResetAttackingStayOnAirState();
                        if (this.isSliding)
                        {
                            this.EndSlide();
                            // After bouncing out of a slide, ropes are ignored until the player is
                            // more than 1 unit from the bounce point, so the rope just left is not
                            // grabbed again. Any earlier wait is replaced.
                            this.ignoreRope = true;
                            if (this.ignoreRopeCoroutine != null)
                            {
                                StopCoroutine(this.ignoreRopeCoroutine);
                                this.ignoreRopeCoroutine = null;
                            }
                            this.ignoreRopeCoroutine = StartCoroutine(IgnoreRopeCoroutine(this.transform.position));

                            spring.Bounce(this);
                            return;
                        }
                        else
                        {
                            spring.Bounce(this);
                        }
                    }
                }
            }
        }

        // Breakable Stone (Layer = Ground) Check
        if (rb.velocity.y < 0.1f)
        {
            // Box under and behind the feet: half extents (0.225, 0.5, 0.25) centered 0.225 left
            // and 1.25 below, covering X -0.45 to 0 and Y -1.75 to -0.75 relative to the center.
            // Ground-layer colliders in it are made solid and stay solid after the player leaves.
            var size = new Vector3(0.225f, 0.5f, 0.25f);
            var offset = this.transform.position + new Vector3(-0.225f, -1.25f, 0f);

            hitCount = Physics.OverlapBoxNonAlloc(offset, size, colliderBuffer, Quaternion.identity, this.groundLayerMask.value);
            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount; i++)
                {
                    colliderBuffer[i].isTrigger = false;
                }
            }
        }

        // While rising, a capsule at next step's position looks for breakable stones. A stone
        // counts unless it lies mostly below (dot with up ≤ -0.7071, over 135° from up). Its box
        // collider is disabled at once so the player passes through, and the slowdown and
        // destruction follow after the next physics step.
        if (rb.velocity.y > 0)
        {
            Vector3 originalPos = this.transform.position;
            Vector3 predictedPos = originalPos + (rb.velocity * Time.fixedDeltaTime);

            Vector3 p1 = predictedPos + new Vector3(0f, capsuleColliders[0].height * 0.25f, 0f);
            Vector3 p2 = predictedPos + new Vector3(0f, capsuleColliders[0].height * -0.25f, 0f);

            hitCount = Physics.OverlapCapsuleNonAlloc(p1, p2, 0.5f, this.colliderBuffer, this.groundLayerMask.value);
            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount; i++)
                {
                    var stone = colliderBuffer[i].GetComponent<PhysicsItemBreakableStone>();
                    if (stone != null)
                    {
                        if (Vector3.Dot((colliderBuffer[i].transform.position - this.transform.position).normalized, Vector3.up) > -0.7071f)
                        {
                            stone.boxCollider.enabled = false;
                            StartCoroutine(this.ApplyBreakableStoneSlowdown(stone));
                        }
                    }
                }
            }
        }


        /* Check grounded */
        bool isCollidedWithGround = false;

        // Ground contact is tested only when not rising faster than 0.5. A box of half size 0.5 is
        // cast down, and the first hit within 1.5 units sets ground level at the hit's Y plus half
        // the height.
        if (rb.velocity.y < 0.5f)
        {
            hitCount = Physics.BoxCastNonAlloc(this.transform.position, Vector3.one * 0.5f, Vector3.down, this.hitBuffer, Quaternion.identity, Mathf.Infinity, this.groundLayerMask.value);
            if (hitCount > 0)
            {
                for (int i = 0; i < hitCount; i++)
                {
                    var hit = this.hitBuffer[i];

                    if (hit.distance < 1.5f && !isCollidedWithGround)
                    {
                        // Grounded when next step's center would be below ground level or within
                        // 0.002 of it, unless this is the jump frame.
                        var futurePos = this.transform.position + rb.velocity * Time.fixedDeltaTime;
                        var groundLevel = hit.point.y + capsuleColliders[0].height / 2;
                        var isAbsolutelyGrounded = Mathf.Abs(futurePos.y - groundLevel) < 0.002f;

                        if ((futurePos.y < (groundLevel) || isAbsolutelyGrounded) && !this.isJump)
                        {
                            // While moving horizontally, a non-flying player is snapped to ground
                            // level with zero velocity, so the constant X motion cannot carry it
                            // into or above the floor.
                            if (!Mathf.Approximately(currentVelocity.x, 0f))
                            {
                                if (!isFlying)
                                {
                                    rb.velocity = Vector3.zero;
                                    this.transform.position = new Vector3(this.transform.position.x, groundLevel, this.transform.position.z);
                                }

                                isCollidedWithGround = true;
                            }
                            else
                            {
                                // When horizontally still, contact is confirmed with a downward
                                // ray of half the height against the default raycast layers. The
                                // snap then happens only while moving down.
                                if (Physics.RaycastNonAlloc(this.transform.position, Vector3.down, this.hitBuffer, this.capsuleColliders[0].height * 0.5f) > 0)
                                {
                                    if (this.rb.velocity.y < 0f && !isFlying)
                                    {
                                        this.transform.position = new Vector3(this.transform.position.x, this.hitBuffer[0].point.y + this.capsuleColliders[0].height * 0.5f, this.transform.position.z);
                                    }
                                    isCollidedWithGround = true;
                                }
                            }
                        }
                    }
                }

            }
        }

        // Parkour re-enables the foot box on contact. Touching ground also ends a slide and stops
        // the step there.
        if (isCollidedWithGround)
        {
            if (this.levelMode == LevelMode.Parkour)
            {
                this.boxCollider.enabled = true;
            }
            SetGrounded(true);
            if (isSliding)
            {
                EndSlide();
                return;
            }
        }
        else
        {
            // Losing contact disables the foot box in every mode.
            this.boxCollider.enabled = false;
            SetGrounded(false);
        }

        // Flight thrust while the finger is down, except during a slide.
        if (shouldApplyForce && !isSliding)
        {
            ApplyForce(physicsPlayerSettings.force);
        }



        //內部速度上限設定
        //抬升和下降時外部阻力施加差異計算
        if (isFlying)
        {
            // Drag multiplies velocity by (1 - fixedDeltaTime × drag) each step. Drag 6 gives 0.95
            // per step, leaving about 0.002 of the speed after one second.
            if (!ignoreDrag)
            {
                rb.velocity = rb.velocity * (1 - (Time.fixedDeltaTime * physicsPlayerSettings.drag));
            }

            if (rb.velocity.y > 0f)
            {
                // Caps rising speed unless ignoreDrag is set. Scaling the whole vector keeps its
                // direction.
                if (Mathf.Abs(rb.velocity.y) > physicsPlayerSettings.flyMaxUpSpeed && !ignoreDrag)
                {
                    rb.velocity = rb.velocity.normalized * physicsPlayerSettings.flyMaxUpSpeed;
                }
            }
            else if (rb.velocity.y < 0f)
            {
                // Caps falling speed, even while ignoreDrag is set.
                if (Mathf.Abs(rb.velocity.y) > physicsPlayerSettings.flyMaxDownSpeed)
                {
                    rb.velocity = rb.velocity.normalized * physicsPlayerSettings.flyMaxDownSpeed;
                }
            }

            // Body pitch follows vertical speed × rotationRate. It is clamped with flyMaxUpSpeed ×
            // rotationRate as the minimum and |flyMaxDownSpeed × rotationRate| as the maximum.
            float upRotation = physicsPlayerSettings.flyMaxUpSpeed * physicsPlayerSettings.rotationRate;

            float downRotation = Mathf.Abs(physicsPlayerSettings.flyMaxDownSpeed * physicsPlayerSettings.rotationRate);
            var value = body.transform.localEulerAngles;
            value.x = Mathf.Clamp(rb.velocity.y * physicsPlayerSettings.rotationRate, upRotation, downRotation);
            body.transform.localEulerAngles = value;
        }
        else
        {
            // On foot, only falling speed is capped at maxSpeed, and the whole vector is rescaled.
            if (rb.velocity.y < 0)
            {
                if (Mathf.Abs(rb.velocity.y) > physicsPlayerSettings.maxSpeed)
                {
                    rb.velocity = rb.velocity.normalized * physicsPlayerSettings.maxSpeed;
                }
            }
        }

        // Obstacle probes run before moving. The taller capsule (±0.249 of height, 0.49 ahead)
        // looks only at breakable stones, so blockable ones set the stop flag. If the shorter
        // capsule (±0.125) hits anything, the flag is set afresh, only a wooden box with zero
        // blockSpan clears it, and the player goes idle.
        if (isMove)
        {
            bool useBreakableStone = false;
            float radius = capsuleColliders[0].height * 0.25f;

            var p1 = new Vector3(0.49f, capsuleColliders[0].height * 0.249f, 0f);
            var p2 = new Vector3(0.49f, -capsuleColliders[0].height * 0.249f, 0f);
            if (levelMode == LevelMode.Free)
            {
                // Free mode mirrors the probes to the side given by speed's sign, with zero speed
                // counting as left.
                p1.x *= speed > 0f ? 1f : -1f;
                p2.x *= speed > 0f ? 1f : -1f;
            }
            p1 += this.transform.position;
            p2 += this.transform.position;

            hitCount = Physics.OverlapCapsuleNonAlloc(p1, p2, radius, this.colliderBuffer, this.capsuleCastLayerMask.value, QueryTriggerInteraction.Ignore);
            if (hitCount != 0)
            {
                CheckBreakableStone(hitCount, ref useBreakableStone);
            }

            p1 = new Vector3(0.49f, capsuleColliders[0].height * 0.125f, 0f);
            p2 = new Vector3(0.49f, -capsuleColliders[0].height * 0.125f, 0f);
            if (levelMode == LevelMode.Free)
            {
                p1.x *= speed > 0f ? 1f : -1f;
                p2.x *= speed > 0f ? 1f : -1f;
            }

            p1 += this.transform.position;
            p2 += this.transform.position;

            hitCount = Physics.OverlapCapsuleNonAlloc(p1, p2, radius, this.colliderBuffer, this.capsuleCastLayerMask.value, QueryTriggerInteraction.Ignore);
            if (hitCount != 0)
            {
                useBreakableStone = true;
                CheckDestructibleWoodenbox(hitCount, ref useBreakableStone);
                if (!this.isIdle)
                {
                    this.Idle();
                }
            }


            // A blocked step skips Move and the chase. Free mode also drops speed to zero and
            // cancels the phase-one speed-up.
            if (useBreakableStone)
            {
                if (levelMode == LevelMode.Free) {
                    speed = 0f;
                    this.DiscardSpeedOneCoroutine();
                }
                return;
            }

            Move();
            if (isChasingCamera)
            {
                // The chase adds (speedUpRate − 1) × speed × speedRate of extra travel per step;
                // speed 8 and speedUpRate 1.5 give 8 × 0.5 / 120 ≈ 0.033 units a step. Once past
                // the left view line plus two steps of travel, chasing ends and X is clamped to
                // that point.
                float fixedCamera = gameApplication.AppCamera.GetLeftViewLine() + speed * Time.deltaTime * 2f;
                Vector3 newPosition = this.transform.position + Vector3.right * speed * Time.fixedDeltaTime * (physicsPlayerSettings.speedUpRate - 1f) * speedRate;

                if (newPosition.x > fixedCamera)
                {
                    isChasingCamera = false;
                    newPosition.x = gameApplication.AppCamera.GetLeftViewLine() + speed * Time.fixedDeltaTime * 2f;
                }

                this.transform.position = newPosition;
            }
        }
    }

    /// <summary>
    /// The mode hooks run before the started/paused gate.
    /// </summary>
    void LateUpdate()
    {
        if (this.levelMode == LevelMode.Free)
        {
            this.HandleOnFreeModeLateUpdate();
        }
        else if (this.levelMode == LevelMode.Shooter)
        {
            this.HandleOnShooterModeLateUpdate();
        }

        if (!isStarted || isPaused)
        {
            return;
        }

        // Keeps the capsule top one step ahead under maxHeight. With maxHeight 10 and height 2,
        // the center is put at 9 once the predicted top reaches 10.
        var top = this.transform.position.y + this.rb.velocity.y * Time.fixedDeltaTime + capsuleColliders[0].height * 0.5f;
        if (top > this.maxHeight || Mathf.Approximately(top, maxHeight))
        {
            var pos = this.transform.position;
            pos.y = maxHeight - capsuleColliders[0].height * 0.5f;
            this.transform.position = pos;
        }

        if (this.levelMode == LevelMode.Parkour)
        {
            // Parkour with a moving camera offsets the visual body from the physics root so the
            // body stays at a fixed screen position.
            if (this.gameApplication != null && gameApplication.AppCamera.GetIsStartMove())
            {

                // Offset fix
                if (!isChasingCamera && gameApplication.AppCamera.GetLeftViewLine() - this.transform.position.x > 0.25f)
                {
                    isChasingCamera = true;
                    var value = body.transform.localPosition;
                    value.x = 0f;
                    body.transform.localPosition = value;
                }

                // When not chasing, the body's X is locked to camera X − cameraOffset − one step
                // of travel, and that position is remembered for a later chase.
                if (!isChasingCamera)
                {
                    var temp = body.transform.position;
                    temp.x = gameApplication.AppCamera.GetPosition().x - cameraOffset - speed * Time.fixedDeltaTime;
                    body.transform.position = temp;

                    tmpBodyPosition = body.transform.position;
                }
                else
                {
                    // While chasing, an idle or stalled player recenters the body. Otherwise the
                    // two additions add up to speed × deltaTime × speedRate × speedUpRate, and the
                    // result is capped at the camera anchor so the body never passes its normal
                    // screen position.
                    if (isIdle || Mathf.Approximately(currentVelocity.x, 0f))
                    {
                        var value = body.transform.localPosition;
                        value.x = 0f;
                        body.transform.localPosition = value;
                        tmpBodyPosition = body.transform.position;
                    }
                    else
                    {
                        tmpBodyPosition = tmpBodyPosition + Vector3.right * speed * Time.deltaTime * speedRate;
                        tmpBodyPosition = tmpBodyPosition + (Vector3.right * speed * Time.deltaTime * (physicsPlayerSettings.speedUpRate - 1f) * speedRate);
                        tmpBodyPosition.y = body.transform.position.y;

                        var temp = gameApplication.AppCamera.GetPosition().x - cameraOffset - speed * Time.fixedDeltaTime;
                        if (tmpBodyPosition.x > temp)
                        {
                            tmpBodyPosition.x = temp;
                        }

                        body.transform.position = tmpBodyPosition;
                    }

                }

            }
        }
    }

    /// <summary>
    /// Schedules each wooden box hit for destruction. A box with zero blockSpan clears the stop
    /// flag, other boxes leave it as it was, and this method never sets it.
    /// </summary>
    private void CheckDestructibleWoodenbox(int length, ref bool shouldStop)
    {
        for (int i = 0; i < length; i++)
        {
            var breakableWooden = this.colliderBuffer[i].GetComponent<PhysicsItemDestructibleWoodenbox>();
            if (breakableWooden != null)
            {
                breakableWooden.ScheduleToDestruct();
                if (Mathf.Approximately(breakableWooden.blockSpan, 0f))
                {
                    shouldStop = false;
                }
            }
        }
    }

    /// <summary>
    /// Blockable stones set the stop flag. Other stones are scheduled for destruction and clear the
    /// flag when their blockSpan is zero. Buffer order settles conflicts, since a later stone
    /// overrides an earlier one. In Slide this runs after the wooden-box check, so stones decide
    /// the outcome there.
    /// </summary>
    private void CheckBreakableStone(int length, ref bool shouldStop)
    {
        for (int i = 0; i < length; i++)
        {
            var breakableStone = this.colliderBuffer[i].GetComponent<PhysicsItemBreakableStone>();
            if (breakableStone != null)
            {
                if (breakableStone.isBlockable)
                {
                    shouldStop = true;
                }
                else
                {
                    breakableStone.ScheduleToDestruct();
                    if (Mathf.Approximately(breakableStone.blockSpan, 0f))
                    {
                        shouldStop = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Suspends drag and the rising-speed cap until the player starts falling or the finger is
    /// down. Each call starts a separate waiting coroutine.
    /// </summary>
    public void TemporarilyIgnoreDrag()
    {
        this.ignoreDrag = true;
        StartCoroutine(TemporarilyIgnoreDragCoroutine());
    }

    /// <summary>
    /// isFingerDown tracks the touch. ignoreDrag and ignoreRope are temporary suppressions cleared
    /// by the coroutines below and by Halt.
    /// </summary>
    bool isFingerDown = false;
    bool ignoreDrag = false;
    bool ignoreRope = false;

    Coroutine ignoreRopeCoroutine = null;

    /// <summary>
    /// Checks after each physics step and ends once the player is more than 1 unit from
    /// startPosition.
    /// </summary>
    IEnumerator IgnoreRopeCoroutine(Vector3 startPosition)
    {
        var fixedUpdate = new WaitForFixedUpdate();

        Vector3 diff;

        do
        {
            yield return fixedUpdate;
            diff = this.transform.position - startPosition;
        } while (diff.magnitude <= 1f);

        this.ignoreRope = false;
        this.ignoreRopeCoroutine = null;
    }


    /// <summary>
    /// Ends on its first check if the player is already falling or the finger is down.
    /// </summary>
    IEnumerator TemporarilyIgnoreDragCoroutine()
    {
        var fixedUpdate = new WaitForFixedUpdate();
        while (true)
        {
            if (rb.velocity.y < 0f || this.isFingerDown)
            {
                this.ignoreDrag = false;
                break;
            }
            yield return fixedUpdate;
        }
    }

    /// <summary>
    /// The first move after idle raises onStartMoving with the fall length when grounded. Free and
    /// Shooter modes use their own movement, while Parkour moves right by speed × step × speedRate.
    /// </summary>
    void Move()
    {
        if (isIdle)
        {
            isIdle = false;

            if (onStartMoving != null)
            {
                if (this.isGrounded)
                {
                    int fallLength = Mathf.RoundToInt(this.fallingStartPoint.y - this.transform.position.y);
                    this.fallingStartPoint = Vector3.zero;
                    onStartMoving.Invoke(fallLength);
                }
            }
        }
        if (levelMode == LevelMode.Free)
        {
            this.HandleOnFreeModeMove();
            return;
        }
        else if (levelMode == LevelMode.Shooter)
        {
            this.HandleOnShooterModeMove();
            return;
        }
        this.transform.position += Vector3.right * speed * Time.fixedDeltaTime * speedRate;
    }

    /// <summary>
    /// Marks the player idle and notifies listeners. Move clears the flag on the next unblocked
    /// step.
    /// </summary>
    void Idle()
    {
        this.isIdle = true;
        if (onStartIdle != null)
        {
            this.onStartIdle.Invoke();
        }
    }
    /// <summary>
    /// isFreeModeSliding is true from StartSlide until the slide ends or the player lands.
    /// isFreeModeSlidingJumping marks a jump off a rope.
    /// </summary>
    private bool isFreeModeSliding = false;
    private bool isFreeModeSlidingJumping = false;

    /// <summary>
    /// Clearing currentRopeCollider allows grabbing the same rope again during this fall.
    /// </summary>
    void Falling()
    {
        this.isFalling = true;
        this.isSlidingJumping = false;
        this.currentRopeCollider = null;

        if (this.onStartFalling != null)
        {
            this.onStartFalling.Invoke();
        }
    }

    /// <summary>
    /// Clears ignoreRope on every call. The jumping event is raised only if no ground-layer surface
    /// lies within half the height above the center, so a jump into a low ceiling is not announced.
    /// </summary>
    public void InvokeOnStartJumping(bool isBouncing = false)
    {
        this.ignoreRope = false;

        if (this.onStartJumping != null && Physics.RaycastNonAlloc(this.transform.position, Vector3.up, this.hitBuffer, this.capsuleColliders[0].height * 0.5f, groundLayerMask.value) == 0)
        {
            this.onStartJumping.Invoke();
        }
            
    }

    /// <summary>
    /// Acts only on a change. Landing in Parkour resumes running and Free mode runs its ground
    /// handler. Landing events fire only if isFalling was set. Every landing then clears fall,
    /// idle, rope-ignore and slide-window state and reports the rounded fall length through
    /// onStartMoving.
    /// </summary>
    public void SetGrounded(bool value)
    {
        if (isGrounded != value)
        {
            isGrounded = value;

            if (isGrounded)
            {
                if (this.levelMode == LevelMode.Parkour)
                {
                    isMove = true;
                }
                else
                {
                    if (this.levelMode == LevelMode.Free)
                    {
                        this.HandleOnFreeModeOnGround();
                    }
                }
                if (isFalling)
                {
                    if (this.onLanding != null)
                    {
                        this.onLanding.Invoke();
                    }

                    if (this.levelMode == LevelMode.Free)
                    {
                        this.HandleOnFreeModeLanding();
                    }
                }

                this.isFalling = false;
                this.isIdle = false;
                this.ignoreRope = false;
                this.allowSlideEndingJump = false;

                int fallLength = Mathf.RoundToInt(this.fallingStartPoint.y - this.transform.position.y);
                this.fallingStartPoint = Vector3.zero;

                if (this.onStartMoving != null)
                {
                    this.onStartMoving.Invoke(fallLength);
                }
            }
        }
    }

    public bool IsGrounded()
    {
        return this.isGrounded;
    }
 
    /// <summary>
    /// Damage through the base-class path carries no source, so it resolves to damage type 0.
    /// </summary>
    public override void TakeDamage(float power = 0f)
    {
        base.TakeDamage(power);

        this.TakeDamage(null);
    }

    /// <summary>
    /// The damage type comes from where the source lies relative to up, using 0.7071 ≈ cos 45°.
    /// Airborne gives 1 from above, else 2; grounded gives 3 from above, else 4; a source mostly
    /// below gives 5, overriding both. A source straight above an airborne player has dot 1, so
    /// type 1. Only a started player is halted and notified.
    /// </summary>
    public void TakeDamage(Transform source = null)
    {
        int damageType = 0;
        if (source != null)
        {
            var dot = Vector3.Dot((source.position - this.transform.position).normalized, Vector3.up);
            if(!this.isGrounded)
            {
                damageType = dot > 0.7071f ? 1 : 2;
            }
            else
            {
                damageType = dot > 0.7071f ? 3 : 4;
            }
            
            if(dot < -0.7071f)
            {
                damageType = 5;
            }

        }

        if (this.isStarted)
        {
            this.Halt();
            this.onTakeDamage.Invoke(damageType);
        }
    }

    public void SetIsMove(bool value)
    {
        this.isMove = value;
    }

    /// <summary>
    /// Stops the run. It ends several tracked coroutines, hides the trail, stops gun fire, clears
    /// input and makes the rigidbody kinematic. It also clears nearly every state flag, but leaves
    /// isGrounded, isFalling, isIdle, speed and the speed level as they were.
    /// </summary>
    public void Halt()
    {
        this.StopHoverJump();
        this.ResetAttackingStayOnAirState();
        this.DisableTrail();
        this.transform.rotation = Quaternion.identity;

        this.rb.constraints = kDefaultRigidbodyConstraints;

        this.isCombat = false;
        this.isSliding = false;
        this.isSlidingJumping = false;
        this.allowSlideEndingJump = false;
        this.allowJumpPointJump = false;
        this.isMove = false;
        this.isStarted = false;
        this.isPaused = false;


        this.rb.isKinematic = true;
        this.isFlying = false;
        this.shouldApplyForce = false;
        this.isFingerDown = false;
        this.ignoreDrag = false;
        this.ignoreRope = false;
        this.ignoreNextFrameHoverJump = false;
        this.isChasingCamera = false;
        this.speedRate = 1f;

        fallingStartPoint = Vector3.zero;
        currentRopeCollider = null;
        isGunFireInovked = false;

        if (resetToDefaultMoveSpeedRoutine != null)
        {
            StopCoroutine(resetToDefaultMoveSpeedRoutine);
            resetToDefaultMoveSpeedRoutine = null;
        }

        if (deathAnimationCoroutine != null)
        {
            StopCoroutine(deathAnimationCoroutine);
            deathAnimationCoroutine = null;
        }

        if(ignoreRopeCoroutine != null)
        {
            StopCoroutine(ignoreRopeCoroutine);
            ignoreRopeCoroutine = null;
        }
        inputQueue.Clear();

        if(physicsBulletSystem != null)
        {
            physicsBulletSystem.Ceasefire();
            physicsBulletSystem = null;
        }

        this.isShootout = false;
    }

    /// <summary>
    /// A started player is halted first. Free mode drops the camera targets so the camera stays put
    /// while the body flies off.
    /// </summary>
    public void PlayPhysicsDeathAnimation(float xOffset, float yOffset, float delay, System.Action onStartDeathFalling = null)
    {
        if (this.isStarted)
        {
            Halt();
        }

        if (this.levelMode == LevelMode.Free)
        {
            this.proCamera2D.RemoveAllCameraTargets();
        }

        this.deathAnimationCoroutine = StartCoroutine(ProcessDeathAnimation(xOffset, yOffset, delay, onStartDeathFalling));
    }

    /// <summary>
    /// After delay the body is launched, and the loop then measures velocity each frame. Once it
    /// moves down and a callback was given, the callback runs and after 2 seconds the body is made
    /// kinematic. Without a callback the loop keeps polling until the coroutine is stopped.
    /// </summary>
    IEnumerator ProcessDeathAnimation(float xOffset, float yOffset, float delay, System.Action onStartDeathFalling)
    {
        if (this.levelMode == LevelMode.Free)
        {
            var angles = this.body.transform.localEulerAngles;
            angles.y = this.modelDefaultRotation;
            this.body.transform.localEulerAngles = angles;
        }

        yield return new WaitForSeconds(delay);
        AnimateDeath(xOffset, yOffset);
        while (true)
        {
            this.currentVelocity = CalcVelocity(this.transform.position, this.previousPosition);
            this.previousPosition = this.transform.position;
            if(this.currentVelocity.y < 0f && onStartDeathFalling != null)
            {
                onStartDeathFalling();
                yield return new WaitForSeconds(2f);
                this.rb.isKinematic = true;
                break;
            }
            yield return null;
        }

        this.deathAnimationCoroutine = null;
    }

    /// <summary>
    /// Disables all three colliders so the body passes through the level. It launches with X speed
    /// xOffset and a vertical speed of sqrt(-2·g·yOffset), which peaks yOffset units higher.
    /// </summary>
    void AnimateDeath(float xOffset, float yOffset)
    {
        this.capsuleColliders[0].enabled = false;
        this.capsuleColliders[1].enabled = false;
        this.boxCollider.enabled = false;
        rb.velocity = new Vector3(xOffset, Mathf.Sqrt(-2f * Physics.gravity.y * yOffset), 0f);
        this.rb.constraints = kDefaultRigidbodyConstraints;
        this.rb.isKinematic = false;
        this.previousPosition = this.transform.position;

    }

    /// <summary>
    /// The check point and end point are recognized by tag on trigger contact.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("ReviveCheckPoint"))
        {
            if (this.onRevivePointTriggered != null)
            {
                this.onRevivePointTriggered.Invoke();
            }
        }
        else if (other.CompareTag("EndPoint"))
        {
            if (this.onEndPointTriggered != null)
            {
                this.onEndPointTriggered.Invoke();
            }
        }
    }

    /// <summary>
    /// Multiplier only; speed itself stays as set.
    /// </summary>
    public void SetSpeedRate(float rate = 1f)
    {
        this.speedRate = rate;
    }

    /// <summary>
    /// Overrides the level-based speed until SpeedLevel is assigned again, for example by
    /// ResetToDefaultMoveSpeedRoutine.
    /// </summary>
    public void SetAbsoluteSpeed(float speed)
    {
        this.speed = speed;
        this.speedRate = 1f;
    }

    /// <summary>
    /// Ignored while a reset is already pending, so the first call's delay wins.
    /// </summary>
    public void InvokeResetToDefaultMoveSpeedRoutine(float time)
    {
        if (this.resetToDefaultMoveSpeedRoutine == null)
        {
            this.resetToDefaultMoveSpeedRoutine = this.StartCoroutine(ResetToDefaultMoveSpeedRoutine(time));
        }
    }

    /// <summary>
    /// Waits for the first physics step with downward velocity, the apex of a jump, then time more
    /// seconds. It then re-applies the stored speed level to restore the base speed.
    /// </summary>
    IEnumerator ResetToDefaultMoveSpeedRoutine(float time)
    {
        var fixedUpdate = new WaitForFixedUpdate();

        do
        {
            yield return fixedUpdate;
        } while (rb.velocity.y >= 0);

        yield return new WaitForSeconds(time);
        this.SpeedLevel = this.speedLevel;

        this.resetToDefaultMoveSpeedRoutine = null;
    }

    /// <summary>
    /// Runs action after the current frame has rendered, through a coroutine on this component, so
    /// a StopAllCoroutines before then cancels it.
    /// </summary>
    void WaitForEndOfFrameToExecute(Action action) {
        this.StartCoroutine(this.WaitForEndOfFrameToExecuteCoroutine(action));
    }

    IEnumerator WaitForEndOfFrameToExecuteCoroutine(Action action) {
        yield return new WaitForEndOfFrame();
        action();
    }

    /// <summary>
    /// currentVelocity converted to Vector2, which drops Z.
    /// </summary>
    public Vector2 GetCurrentSpeed()
    {
        return currentVelocity;
    }

    public Vector3 GetVelocity()
    {
        return currentVelocity;
    }

    /// <summary>
    /// speed × speedRate, negative when running left in Free mode.
    /// </summary>
    public float GetCurrentRunSpeed()
    {
        return this.speed * this.speedRate;
    }

    public float GetOriginalRunSpeed()
    {
        return speed;
    }

    public bool GetIsJump()
    {
        return this.isJump;
    }

    /// <summary>
    /// Puts the rigidbody to sleep. The mode hooks in Update, FixedUpdate and LateUpdate still run.
    /// </summary>
    public void Pause()
    {
        this.isPaused = true;
        this.rb.Sleep();
    }

    public void Resume()
    {
        this.isPaused = false;
        this.rb.WakeUp();
    }

    public void SetIsFalling(bool val)
    {
        this.isFalling = val;
    }

    /// <summary>
    /// Writes only the Y of the global gravity, keeping X and Z.
    /// </summary>
    public void SetGravity(float g)
    {
        var gravity = Physics.gravity;
        gravity.y = g;
        Physics.gravity = gravity;
    }

    public void SetBody(GameObject body)
    {
        this.body = body;
    }

    public void StopAttack()
    {
        this.GunStop();
    }

    private bool isGunFireInovked = false;

    /// <summary>
    /// Fires once per press. Update calls this every frame while the key is held, and
    /// isGunFireInovked blocks repeats until GunStop. The start event reflects the sliding,
    /// grounded or airborne state, followed by the generic start event.
    /// </summary>
    void GunFire()
    {
        if ( this.isShootout && !isGunFireInovked)
        {

            if (this.physicsBulletSystem != null)
            {
                physicsBulletSystem.Fire();
            }

            if (this.isSliding)
            {
                if (this.onGunFireStartWhileSliding != null)
                {
                    this.onGunFireStartWhileSliding.Invoke();
                }
            }
            else if (this.isGrounded)
            {
                if (this.onGunFireStartOnGround != null)
                {
                    this.onGunFireStartOnGround.Invoke();
                }
            }
            else
            {
                if (this.onGunFireStartOnAir != null)
                {
                    this.onGunFireStartOnAir.Invoke();
                }
            }


            if (this.onGunFireStart != null)
            {
                this.onGunFireStart.Invoke();
            }

            isGunFireInovked = true;
        }
    }

    /// <summary>
    /// Ceases fire and notifies only in shootout, but clears the press flag in every mode so the
    /// next press can fire.
    /// </summary>
    private void GunStop()
    {
        if (this.isShootout)
        {
            if (this.physicsBulletSystem != null)
            {
                physicsBulletSystem.Ceasefire();
            }

            if (this.onGunFireEnd != null)
            {
                this.onGunFireEnd.Invoke();
            }
        }

        isGunFireInovked = false;
    }

    /// <summary>
    /// Mode hooks run first. Attack hotkeys come from the hotkey module as key names, lowercased
    /// for Input.GetKey(string). Holding fires the gun and release stops it; sword swings are not
    /// triggered here.
    /// </summary>
    void Update()
    {
        if (levelMode == LevelMode.Free)
        {
            this.HandleOnFreeModeUpdate();
        }
        else if (this.levelMode == LevelMode.Shooter)
        {
            this.HandleOnShooterModeUpdate();
        }
        if (isStarted)
        {
           List<string> checkAttack = HotKeyModule.GetGameHotKeyList(HotKeyActionDefine.Attack);

            for (int i = 0; i < checkAttack.Count; i++)
            {
                if(checkAttack[i] != null)
                {
                    if (Input.GetKey(checkAttack[i].ToLower()))
                    {
                        if (this.isShootout)
                            this.GunFire();
                    }
                    if (Input.GetKeyUp(checkAttack[i].ToLower()))
                    {
                        this.GunStop();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Player 進入戰局模式 (劍)
    /// </summary>
    public void EnterCombatMode()
    {
        // Leaving shootout destroys the bullet component.
        if (this.isShootout)
        {
            if (this.physicsBulletSystem != null)
            {
                GameObject.Destroy(this.physicsBulletSystem);
            }

            this.isShootout = false;
        }        

        // The sword event fires only on entry, not while already in combat.
        if (!isCombat)
        {
            isCombat = true;
            if (this.onEnterCombatMode != null)
            {
                this.onEnterCombatMode.Invoke(PlayerAttackState.Sword);
            } 
        }
    }

    /// <summary>
    /// Player 進入 Shootout 模式 (槍)
    /// </summary>
    public void EnterShootoutMode(PhysicsGunSettings gunSettings)
    {
        // Player can't attack while shootout/arsenal
        if (this.isCombat)
        {
            // Sword and gun modes are exclusive.
            this.isCombat = false;
        }

        // A previous gun is destroyed and replaced, so a new pickup takes effect even while
        // already in shootout.
        if (this.physicsBulletSystem != null)
        {
            GameObject.Destroy(this.physicsBulletSystem);
        }

        this.physicsBulletSystem = this.gameObject.AddComponent<PhysicsBulletSystem>().Init(gunSettings, kTeamId);

        // The enter event fires only for the first gun, not for replacements.
        if (!this.isShootout)
        {
            this.isShootout = true;
            if (this.onEnterCombatMode != null)
            {
                this.onEnterCombatMode.Invoke(PlayerAttackState.Shoot);
            }

        }

        // If the fire key was already pressed, the new gun starts firing at once.
        if (this.isGunFireInovked)
        {
            this.physicsBulletSystem.Fire();
        }

    }

    public List<string> GetGunNames()
    {
        return new List<string>();
    }

    /// <summary>
    /// Held movement keys in press order, shared by the Free and Shooter handlers, with the last
    /// entry being the most recent. Halt clears it.
    /// </summary>
    private readonly List<KeyCode> inputQueue = new List<KeyCode>();
    /// <summary>
    /// Shooter-mode input velocity, set by AddVelocityByDirection and applied in
    /// HandleOnShooterModeMove.
    /// </summary>
    private Vector3 addVelocity = Vector3.zero;

    /// <summary>
    /// Player 離開所有戰鬥模式 (退出劍和槍的戰鬥模式)
    /// </summary>
    public void ExitCombatMode()
    {
        // onExitCombatMode fires even when neither mode was active.
        this.isCombat = false;

        if (this.isShootout)
        {
            this.isShootout = false;

            if (this.physicsBulletSystem != null)
            {
                GameObject.Destroy(this.physicsBulletSystem);
            }
        }


        if (this.onExitCombatMode != null)
        {
            this.onExitCombatMode.Invoke();
        }
    }

    public bool IsGameStarted()
    {
        return this.isStarted;
    }

    public bool IsChasingCamera()
    {
        return this.isChasingCamera;
    }



    /// <summary>
    /// Added and disabled in InitData. EnableTrailWithParams configures and shows it, and Halt
    /// hides it.
    /// </summary>
    private MotionTrail motionTrail = null;

    public void EnableTrailWithParams(float duration, float interval, float alpha, float xOffset, bool isBackground)
    {
        this.motionTrail.SetParams(duration, interval, alpha, xOffset, isBackground);
        this.motionTrail.enabled = true;
    }

    public void DisableTrail()
    {
        this.motionTrail.enabled = false;
    }

    private Collider currentRopeCollider = null;

    /// <summary>
    /// Waits one physics step, then multiplies velocity by slowdownRate (0.5 halves it) and
    /// destroys the stone.
    /// </summary>
    private IEnumerator ApplyBreakableStoneSlowdown(PhysicsItemBreakableStone breakableStone)
    {
        yield return new WaitForFixedUpdate();
        this.rb.velocity *= breakableStone.slowdownRate;
        breakableStone.Destruct();
    }

    /// <summary>
    /// Parkour unless SetMode changes it. Begin, OnEnterPlayState and every frame hook read it, so
    /// set it before starting.
    /// </summary>
    private LevelMode levelMode = LevelMode.Parkour;

    public void SetMode(LevelMode mode)
    {
        this.levelMode = mode;
    }

    /// <summary>
    /// Passing a level stops the hover loop; quitting and ending edit-play restore block colors.
    /// </summary>
    private void HandleOnLevelPass(LevelPassInfo obj)
    {
        this.StopHoverJump();
    }

    private void HandleOnQuitGaming()
    {
        this.ClearBlinkQueue();
    }

    private void HandleLevelEditPlayEvent(bool obj)
    {
        if (!obj) ClearBlinkQueue();
    }

    #region Free Mode

    public Action<UnityEngine.Vector3> onFreeModeRotationChange = null;
    public Action onFreeModeIdle = null;
    public Action onFreeModeMove = null;

    private ProCamera2D proCamera2D;

    /// <summary>
    /// The cast requires modeConfig to be a PhysicsFreeModeSettings; anything else throws
    /// InvalidCastException when Free-mode code reads it.
    /// </summary>
    private PhysicsFreeModeSettings freeModeSettings
    {
        get
        {
            return (PhysicsFreeModeSettings)this.physicsPlayerSettings.modeConfig;
        }
    }

    /// <summary>
    /// Model yaw captured in SetAsFreeMode. Facing right uses it and facing left uses its negative.
    /// </summary>
    private float modelDefaultRotation = 0f;


    /// <summary>
    /// Speed for the settings' default level. Free mode uses it as the full run speed and as the
    /// acceleration clamp.
    /// </summary>
    private float defaultSpeed
    {
        get
        {
            return this.physicsPlayerSettings.GetSpeed(this.physicsPlayerSettings.DefaultSpeedLevel);
        }
    }

    /// <summary>
    /// Free mode starts standing until input arrives. The model's yaw is captured as the
    /// right-facing rotation, the player is nudged half a unit right, and the foot box is disabled.
    /// </summary>
    private void SetAsFreeMode()
    {
        this.isMove = false;
        this.modelDefaultRotation = this.body.transform.localEulerAngles.y;
        this.transform.position += new Vector3(0.5f, 0f, 0f);

        this.boxCollider.enabled = false;
    }

    /// <summary>
    /// Attaches the camera to this transform with both follows off, since the FixedUpdate and
    /// LateUpdate hooks step it manually. Smoothing and offsets come from the Free-mode settings,
    /// and the camera jumps to the edit start point.
    /// </summary>
    private void FreeModeCameraStartFollow()
    {
        if(this.proCamera2D == null)
        {
            this.proCamera2D = ProCamera2D.Instance;
        }
        this.proCamera2D.RemoveAllCameraTargets();
        this.proCamera2D.AddCameraTarget(this.transform);
        this.proCamera2D.FollowVertical = false;
        this.proCamera2D.FollowHorizontal = false;
        this.proCamera2D.enabled = true;
        this.proCamera2D.VerticalFollowSmoothness = this.freeModeSettings.greenlineSmothness;
        this.proCamera2D.OffsetY = this.freeModeSettings.yOffset;
        this.proCamera2D.HorizontalFollowSmoothness = this.freeModeSettings.xSmothness;
        this.proCamera2D.OffsetX = this.freeModeSettings.xOffset;

        var point = Script.Manager.Object.ObjectManager.GetInstance().GetEditStartPoint().GetPosition();
        this.proCamera2D.MoveCameraInstantlyToPosition(point);
    }

    private bool applyAcceleration = false;
    private bool isAccelerationApplied = false;

    private Vector3 accelerationDirection;

    private Vector3 inputDirection = Vector3.zero;

    /// <summary>
    /// Entry point for a Free-mode direction: left, right or zero. Starting from rest on the ground
    /// uses phaseOneSpeed and schedules the switch to full speed; starting in the air gives zero
    /// speed and leaves motion to air acceleration. While moving, ground input flips speed's sign,
    /// air input sets the acceleration direction, and zero input stops acceleration and cancels the
    /// pending speed-up.
    /// </summary>
    public void MoveCharacterByDirection(Vector3 direction)
    {
        // Stored even before start, so HandleOnFreeModeOnGround can tell whether a key is still
        // held.
        this.inputDirection = direction;

        if (!this.isStarted)
        {
            return;
        }

        if (this.isFreeModeSliding)
        {
            if (direction == Vector3.right || direction == Vector3.left)
            {
                this.AdjustModelRotation(direction);
            }
        }

        if (!this.isMove && !this.isFreeModeSliding)
        {
            if (direction == Vector3.left || direction == Vector3.right)
            {
                this.isMove = true;
                if (this.onFreeModeMove != null)
                {
                    this.onFreeModeMove.Invoke();
                }

                if (direction == Vector3.left)
                {
                    this.speed = this.freeModeSettings.phaseOneSpeed * -1f;
                }
                else if (direction == Vector3.right)
                {
                    this.speed = this.freeModeSettings.phaseOneSpeed;
                }

                this.AdjustModelRotation(direction);

                if (this.isGrounded)
                {
                    this.freeModeSpeedOneRoutine = this.StartCoroutine(this.SpeedOneCoroutine());
                }
                else
                {
                    this.speed = 0f;
                }
            }
        }

        if (this.isMove && !this.isGrounded)
        {
            if (direction == Vector3.left || direction == Vector3.right)
            {
                this.applyAcceleration = true;
                this.accelerationDirection = direction;
            }
        }

        if (this.isMove)
        {
            if (direction == Vector3.left || direction == Vector3.right)
            {
                if (this.isGrounded)
                {
                    if (direction == Vector3.left)
                    {
                        this.speed = Mathf.Abs(this.speed) * -1f;
                    }
                    else if (direction == Vector3.right)
                    {
                        this.speed = Mathf.Abs(this.speed);
                    }
                }


                this.AdjustModelRotation(direction);
            }

            if (direction == Vector3.zero)
            {
                this.applyAcceleration = false;
                this.DiscardSpeedOneCoroutine();
            }
        }
    }

    /// <summary>
    /// The most recently pressed of A and D wins: holding D then A gives left, and releasing A goes
    /// back to right. When the last key is released, one zero direction is sent, and after that
    /// nothing is sent while no key is held.
    /// </summary>
    private void HandleOnFreeModeUpdate()
    {
        if (!this.isStarted)
        {
            return;
        }

        bool hadInput = this.inputQueue.Count > 0;

        if (Input.GetKey(KeyCode.D))
        {
            if (!inputQueue.Contains(KeyCode.D))
            {
                this.inputQueue.Add(KeyCode.D);
            }

        }

        if (Input.GetKey(KeyCode.A))
        {
            if (!inputQueue.Contains(KeyCode.A))
            {
                this.inputQueue.Add(KeyCode.A);
            }
        }

        if (this.inputQueue.Contains(KeyCode.D))
        {
            if (!Input.GetKey(KeyCode.D))
            {
                this.inputQueue.Remove(KeyCode.D);
            }
        }

        if (this.inputQueue.Contains(KeyCode.A))
        {
            if (!Input.GetKey(KeyCode.A))
            {
                this.inputQueue.Remove(KeyCode.A);
            }
        }

        if (this.inputQueue.Count > 0)
        {
            if (this.inputQueue[this.inputQueue.Count - 1] == KeyCode.A)
            {
                this.MoveCharacterByDirection(Vector3.left);
            }
            else
            {
                this.MoveCharacterByDirection(Vector3.right);
            }
        }
        else if (hadInput)
        {
            this.MoveCharacterByDirection(Vector3.zero);
        }
    }

    /// <summary>
    /// A jump off a rope restores the default speed toward the facing side. Any jump cancels the
    /// pending phase-one speed-up.
    /// </summary>
    private void HandleOnFreeModeJump()
    {
        if (this.isFreeModeSlidingJumping)
        {
            this.speed = this.defaultSpeed * this.GetFreeModePlayerDirection();
        }

        this.DiscardSpeedOneCoroutine();
    }

    private void HandleOnFreeModeMove()
    {
        this.transform.position += Vector3.right * this.speed * Time.fixedDeltaTime * this.speedRate;
    }

    /// <summary>
    /// Runs on landing and on every grounded, moving step. If air acceleration was used, speed
    /// returns to the default level's magnitude, signed by facing. With no input held the player
    /// stops and the idle event fires.
    /// </summary>
    private void HandleOnFreeModeOnGround()
    {
        this.proCamera2D.VerticalFollowSmoothness = this.freeModeSettings.greenlineSmothness;

        if (this.isFreeModeSliding)
        {
            this.isFreeModeSliding = false;
        }

        if (this.isAccelerationApplied)
        {
            this.SpeedLevel = (SpeedLevel)this.physicsPlayerSettings.DefaultSpeedLevel;
            this.speed = Mathf.Abs(this.speed) * this.GetFreeModePlayerDirection();
        }

        this.applyAcceleration = false;
        this.isAccelerationApplied = false;

        if (this.inputDirection == Vector3.zero)
        {
            this.isMove = false;
            this.DiscardSpeedOneCoroutine();

            if (this.onFreeModeIdle != null)
            {
                this.onFreeModeIdle.Invoke();
            }
        }
    }

    /// <summary>
    /// After a fall, announces moving or idle to match isMove.
    /// </summary>
    private void HandleOnFreeModeLanding()
    {

        if (this.isMove)
        {

            if (this.onFreeModeMove != null)
            {
                this.onFreeModeMove.Invoke();
            }
        }
        else
        {
            if (this.onFreeModeIdle != null)
            {
                this.onFreeModeIdle.Invoke();
            }
        }
    }

    /// <summary>
    /// Steps the camera's horizontal follow on each physics step, even before start, while in view
    /// and with a target. A falling player whose measured vertical velocity is about zero is
    /// treated as grounded.
    /// </summary>
    private void HandleOnFreeModeFixedUpdate()
    {
        if (this.proCamera2D != null)
        {

            if (this.isInView && this.proCamera2D.CameraTargets.Count > 0)
            {
                this.proCamera2D.FollowVertical = false;
                this.proCamera2D.FollowHorizontal = true;
                this.proCamera2D.Move(Time.fixedDeltaTime);
            }
        }

        if (!this.isStarted)
        {
            return;
        }

        if (this.isGrounded && this.isMove)
        {
            HandleOnFreeModeOnGround();
        }

        if (this.isFalling)
        {
            if (Mathf.Approximately(this.currentVelocity.y, 0f))
            {
                this.SetGrounded(true);
            }
        }

        if (applyAcceleration)
        {
            this.ApplyAcceleration();
        }
    }

    /// <summary>
    /// True while vertical camera follow is active; CameraFollowV clears it once the camera
    /// settles.
    /// </summary>
    private bool cameraFollow = false;

    /// <summary>
    /// Vertical follow starts when the player crosses the green or red boundaries around the
    /// camera. Red is checked after green, so its smoothness wins. Before the run starts, the
    /// camera follows anyway.
    /// </summary>
    private void HandleOnFreeModeLateUpdate()
    {
        if (this.proCamera2D == null || this.proCamera2D.CameraTargets.Count <= 0)
        {
            return; // camera is not standby
        }

        if (!this.isInView)
        {
            return; // out of view don't update anything
        }

        if (!this.cameraFollow)
        {
            if (this.proCamera2D.transform.position.y + this.freeModeSettings.greenlineTopBoundary - this.transform.position.y < 0f)
            {
                this.proCamera2D.VerticalFollowSmoothness = this.freeModeSettings.greenlineSmothness;
                this.cameraFollow = true;
            }

            if (this.transform.position.y < this.proCamera2D.transform.position.y + this.freeModeSettings.greenlineBottomBoundary)
            {
                this.proCamera2D.VerticalFollowSmoothness = this.freeModeSettings.greenlineSmothness;
                this.cameraFollow = true;
            }

            if (this.proCamera2D.transform.position.y + this.freeModeSettings.redlineTopBoundary - this.transform.position.y < 0f)
            {
                this.proCamera2D.VerticalFollowSmoothness = this.freeModeSettings.redlineSmothness;
                this.cameraFollow = true;
            }

            if (this.transform.position.y < this.proCamera2D.transform.position.y + this.freeModeSettings.redlineBottomBoundary)
            {
                this.proCamera2D.VerticalFollowSmoothness = this.freeModeSettings.redlineSmothness;
                this.cameraFollow = true;
            }

            if (this.isInView)
            {
                if (this.isStarted == false)
                {
                    this.cameraFollow = true;
                }
            }
        }

        // While following, crossing a red boundary switches to red smoothness; otherwise the
        // smoothness set at the start stays.
        if (this.cameraFollow)
        {
            if (this.proCamera2D.transform.position.y + this.freeModeSettings.redlineTopBoundary - this.transform.position.y < 0f)
            {
                this.proCamera2D.VerticalFollowSmoothness = this.freeModeSettings.redlineSmothness;
            }

            if (this.transform.position.y < this.proCamera2D.transform.position.y + this.freeModeSettings.redlineBottomBoundary)
            {
                this.proCamera2D.VerticalFollowSmoothness = this.freeModeSettings.redlineSmothness;
            }

            this.CameraFollowV();
        }
    }

    private Vector3 prevCamPosition = Vector3.zero;

    /// <summary>
    /// Steps vertical follow once per frame. When the camera moved less than 0.001 this frame, it
    /// is snapped exactly to the player's Y plus the offset and following stops.
    /// </summary>
    private void CameraFollowV()
    {
        this.prevCamPosition = this.proCamera2D.transform.position;
        this.proCamera2D.FollowVertical = true;
        this.proCamera2D.FollowHorizontal = false;
        this.proCamera2D.Move(Time.deltaTime);

        float camPosVelocity = (this.proCamera2D.transform.position.y - this.prevCamPosition.y) / Time.deltaTime;

        if (camPosVelocity < 0.01f && Mathf.Abs(this.proCamera2D.transform.position.y - this.prevCamPosition.y) < 0.001f)
        {
            var camPos = this.proCamera2D.transform.position;
            camPos.y = this.transform.position.y + this.proCamera2D.GetOffsetY();
            this.proCamera2D.MoveCameraInstantlyToPosition(camPos);
            this.cameraFollow = false;
        }
    }

    /// <summary>
    /// Ignored during a rope slide unless jumping off it. jumpAcceleration 30 at 1/120 adds 0.25
    /// per step toward accelerationDirection, clamped to ±defaultSpeed.
    /// </summary>
    private void ApplyAcceleration()
    {
        if (this.isFreeModeSliding && !this.isFreeModeSlidingJumping)
        {
            return;
        }

        this.isAccelerationApplied = true;

        this.speed += this.accelerationDirection.x * this.freeModeSettings.jumpAcceleration * Time.fixedDeltaTime;
        this.speed = Mathf.Clamp(this.speed, -this.defaultSpeed, this.defaultSpeed);
    }

    private Vector3 slideDirection = Vector3.zero;

    /// <summary>
    /// After phaseOneSpan, the phase-one speed becomes the default speed with the same sign. A rope
    /// slide in between cancels the change.
    /// </summary>
    private IEnumerator SpeedOneCoroutine()
    {
        yield return new WaitForSeconds(this.freeModeSettings.phaseOneSpan);

        if (this.isFreeModeSliding)
        {
            this.freeModeSpeedOneRoutine = null;
            yield break;
        }

        float newSpeed = this.defaultSpeed;
        if (this.speed < 0f)
        {
            newSpeed *= -1f;
        }
        this.speed = newSpeed;
        this.freeModeSpeedOneRoutine = null;
    }

    private Coroutine freeModeSpeedOneRoutine = null;

    private void DiscardSpeedOneCoroutine()
    {
        if (this.freeModeSpeedOneRoutine != null)
        {
            this.StopCoroutine(this.freeModeSpeedOneRoutine);
            this.freeModeSpeedOneRoutine = null;
        }
    }

    /// <summary>
    /// Sets the model's yaw, negating modelDefaultRotation for left. Local euler angles read back
    /// in 0–360, so a default of 90 becomes 270 for left, which GetFreeModePlayerDirection reads as
    /// -1. A default yaw of 0 makes both sides identical.
    /// </summary>
    private void AdjustModelRotation(Vector3 direction)
    {
        var angles = this.body.transform.localEulerAngles;
        angles.y = direction == Vector3.left ? this.modelDefaultRotation * -1f : this.modelDefaultRotation;
        this.body.transform.localEulerAngles = angles;

        if (this.onFreeModeRotationChange != null)
        {
            this.onFreeModeRotationChange.Invoke(direction);
        }
    }

    /// <summary>
    /// Yaw below 180 means right (+1), otherwise left (-1). The result mirrors attack, slide and
    /// speed values.
    /// </summary>
    public float GetFreeModePlayerDirection()
    {
        return this.body.transform.localEulerAngles.y < 180f ? 1f : -1f;
    }

    #region [ Freemode 一般模式 ]
    public bool IsFreeMode()
    {
        return this.levelMode == LevelMode.Free;
    }
    #endregion

    #endregion

    #region Space Shooter Mode

    /// <summary>
    /// modeConfig must be a PhysicsShooterModeSettings in Shooter mode, or the cast throws.
    /// </summary>
    PhysicsShooterModeSettings shooterModeSettings
    {
        get
        {
            return (PhysicsShooterModeSettings)this.physicsPlayerSettings.modeConfig;
        }
    }

    /// <summary>
    /// Fully freezes the rigidbody. HandleOnShooterModeMove then moves the player by transform
    /// writes with its own collision checks.
    /// </summary>
    public void SetAsSpaceShooterMode()
    {
        this.rb.constraints = kSlidingRigidbodyConstraints;
    }

    /// <summary>
    /// Maps exact unit or diagonal vectors to per-direction speeds. A diagonal sums both
    /// components, so up+right gives (rightSpeed, upSpeed). Any other vector leaves addVelocity
    /// unchanged.
    /// </summary>
    public void AddVelocityByDirection(Vector3 direction)
    {
        if (direction.Equals(Vector3.up))
        {
            this.addVelocity = direction * this.shooterModeSettings.upSpeed;
        }
        else if (direction.Equals(Vector3.down))
        {
            this.addVelocity = direction * this.shooterModeSettings.downSpeed;
        }
        else if (direction.Equals(Vector3.left))
        {
            this.addVelocity = direction * this.shooterModeSettings.leftSpeed;
        }
        else if (direction.Equals(Vector3.right))
        {
            this.addVelocity = direction * this.shooterModeSettings.rightSpeed;
        }
        else if (direction.Equals(Vector3.up + Vector3.right))
        {
            this.addVelocity = Vector3.up * this.shooterModeSettings.upSpeed + Vector3.right * this.shooterModeSettings.rightSpeed;
        }
        else if (direction.Equals(Vector3.down + Vector3.right))
        {
            this.addVelocity = Vector3.down * this.shooterModeSettings.downSpeed + Vector3.right * this.shooterModeSettings.rightSpeed;
        }
        else if (direction.Equals(Vector3.up + Vector3.left))
        {
            this.addVelocity = Vector3.up * this.shooterModeSettings.upSpeed + Vector3.left * this.shooterModeSettings.leftSpeed;
        }
        else if (direction.Equals(Vector3.down + Vector3.left))
        {
            this.addVelocity = Vector3.down * this.shooterModeSettings.downSpeed + Vector3.left * this.shooterModeSettings.leftSpeed;
        }
        else if (direction.Equals(Vector3.zero))
        {
            this.addVelocity = Vector3.zero;
        }
    }

    /// <summary>
    /// Tracks W, A, S and D in press order. The most recent key sets a single direction, and if the
    /// second key forms a perpendicular pair, the diagonal replaces it. Holding W then D gives
    /// up+right, while A with D keeps only the later key's direction.
    /// </summary>
    private void HandleOnShooterModeUpdate()
    {
        if (!this.isStarted)
        {
            return;
        }

        var candidate = new KeyCode[]
        {
            KeyCode.W,
            KeyCode.A,
            KeyCode.S,
            KeyCode.D
        };

        foreach (var c in candidate)
        {
            if (Input.GetKey(c))
            {
                if (!inputQueue.Contains(c))
                {
                    this.inputQueue.Add(c);
                }
            }

            if (this.inputQueue.Contains(c))
            {
                if (!Input.GetKey(c))
                {
                    this.inputQueue.Remove(c);
                }
            }
        }

        var (firstKey, secondKey) = this.GetCurrentKeysFromQueue();

        if (firstKey == KeyCode.D)
        {
            this.AddVelocityByDirection(Vector3.right);
        }
        else if (firstKey == KeyCode.W)
        {
            this.AddVelocityByDirection(Vector3.up);
        }
        else if (firstKey == KeyCode.A)
        {
            this.AddVelocityByDirection(Vector3.left);
        }
        else if (firstKey == KeyCode.S)
        {
            this.AddVelocityByDirection(Vector3.down);
        }
        else
        {
            this.AddVelocityByDirection(Vector3.zero);
        }

        if (secondKey != KeyCode.None)
        {
            if ((firstKey == KeyCode.W && secondKey == KeyCode.D) || (firstKey == KeyCode.D && secondKey == KeyCode.W))
            {
                this.AddVelocityByDirection(Vector3.up + Vector3.right);
            }
            else if ((firstKey == KeyCode.S && secondKey == KeyCode.D) || (firstKey == KeyCode.D && secondKey == KeyCode.S))
            {
                this.AddVelocityByDirection(Vector3.down + Vector3.right);
            }
            else if ((firstKey == KeyCode.W && secondKey == KeyCode.A) || (firstKey == KeyCode.A && secondKey == KeyCode.W))
            {
                this.AddVelocityByDirection(Vector3.up + Vector3.left);
            }
            else if ((firstKey == KeyCode.S && secondKey == KeyCode.A) || (firstKey == KeyCode.A && secondKey == KeyCode.S))
            {
                this.AddVelocityByDirection(Vector3.down + Vector3.left);
            }
        }
    }

    /// <summary>
    /// Scrolls forward at speed each step, plus the input velocity. The forward step is blocked by
    /// any ground collider ahead of the center in a box around boxColliderCenter, and extra
    /// rightward input must also stay inside the screen minus marginRight. Vertical and leftward
    /// input use thin box casts and are dropped when anything is hit.
    /// </summary>
    private void HandleOnShooterModeMove()
    {

        var boxSize = new Vector3(this.shooterModeSettings.boxColliderSize.x, this.shooterModeSettings.boxColliderSize.y, 1f) * 0.5f;
        var boxOrigin = this.transform.position + new Vector3(this.shooterModeSettings.boxColliderCenter.x, this.shooterModeSettings.boxColliderCenter.y, 0f);

        var x = new Vector3(this.addVelocity.x, 0f, 0f);
        var y = new Vector3(0f, this.addVelocity.y, 0f);

        var xDir = x.normalized;
        var yDir = y.normalized;

        int hitCount;

        bool horizontalAllowed = true;

        // X 軸移動程序碼
        var hitOffset = boxOrigin + (Vector3.right * Time.fixedDeltaTime * speed);

        // The probe also extends by the rightward input, so pushing right cannot move into a wall.
        if (x.x > 0)
        {
            hitOffset.x += x.x * Time.fixedDeltaTime;
        }

        hitCount = Physics.OverlapBoxNonAlloc(hitOffset, boxSize,
                                                    this.colliderBuffer, Quaternion.identity,
                                                    this.groundLayerMask.value);
        for (int i = 0; i < hitCount; i++)
        {
            // Only colliders whose center lies to the right of the player block; those level with
            // or behind it do not.
            if ((this.colliderBuffer[i].transform.position - this.transform.position).x > 0)
            {
                horizontalAllowed = false;
                break;
            }
        }

        if (horizontalAllowed)
        {
            this.transform.position += Vector3.right * Time.fixedDeltaTime * speed;

            if (x.x > 0)
            {
                var offset = this.transform.position + x * Time.fixedDeltaTime;
                // The new position plus marginRight must stay left of the screen's right edge.
                if (Camera.main.WorldToScreenPoint(offset + new Vector3(this.shooterModeSettings.marginRight, 0f, 0f)).x < Screen.width)
                {
                    this.transform.position = offset;
                }
            }
        }

        if (!y.Equals(Vector3.zero))
        {
            // A thin box of half width and 0.1 height is cast half the collider height in the
            // direction of movement.
            boxSize.Set(boxSize.x * 0.5f, 0.1f, boxSize.z);
            hitCount = Physics.BoxCastNonAlloc(boxOrigin, boxSize, yDir,
                                                    this.hitBuffer, Quaternion.identity,
                                                    shooterModeSettings.boxColliderSize.y * 0.5f, this.groundLayerMask.value);

            if (hitCount == 0)
            {
                this.transform.position += y * Time.fixedDeltaTime;
            }
        }

        if (x.x < 0)
        {
            boxSize.Set(0.1f, this.shooterModeSettings.boxColliderSize.y * 0.25f, 0.5f);
            hitCount = Physics.BoxCastNonAlloc(boxOrigin, boxSize, xDir,
                                                    this.hitBuffer, Quaternion.identity,
                                                    this.shooterModeSettings.boxColliderSize.x * 0.5f, this.groundLayerMask.value);
            if (hitCount == 0)
            {
                var offset = this.transform.position + x * Time.fixedDeltaTime;
                // The left edge is kept marginLeft inside the screen.
                if (Camera.main.WorldToScreenPoint(offset - new Vector3(this.shooterModeSettings.marginLeft, 0f, 0f)).x > 0f)
                {
                    this.transform.position = offset;
                }
            }
        }
    }

    /// <summary>
    /// Returns the most recent and second most recent keys, with KeyCode.None where the queue is
    /// shorter.
    /// </summary>
    private (KeyCode first, KeyCode second) GetCurrentKeysFromQueue()
    {
        KeyCode currentKey = KeyCode.None;
        KeyCode prevKey = KeyCode.None;

        if (this.inputQueue.Count >= 1)
        {
            currentKey = this.inputQueue[this.inputQueue.Count - 1];
        }

        if (this.inputQueue.Count >= 2)
        {
            prevKey = this.inputQueue[this.inputQueue.Count - 2];
        }

        return (currentKey, prevKey);
    }

    private void HandleOnShooterModeLateUpdate()
    {
    }

    public bool IsShooterMode()
    {
        return this.levelMode == LevelMode.Shooter;
    }

    #endregion

    #region Sliding

    Coroutine ignoreJumpCoroutine = null;

    /// <summary>
    /// Attaches to a rope. The hit point is taken into the rope's local space, moved to the bottom
    /// face of its box, brought back to world space, and lowered by half the height so the player
    /// hangs below, keeping its X. In Parkour a grab within sqrt(0.5) ≈ 0.71 of the rope end is
    /// refused. The slide direction comes from the hit segment of a connected rope, or from the
    /// rope's start to its end.
    /// </summary>
    public void StartSlide(RaycastHit hit)
    {

        var ropeCollider = hit.collider.GetComponent<BoxCollider>();

        var targetLocalHitPoint = hit.transform.InverseTransformPoint(hit.point);
        targetLocalHitPoint.y = ropeCollider.size.y * -0.5f;
        var targetPosition = hit.transform.TransformPoint(targetLocalHitPoint);
        targetPosition.y -= capsuleColliders[0].height * 0.5f;

        targetPosition.x = this.transform.position.x;

        this.currentRope = hit.transform.parent.GetComponent<PhysicsItemRope>();

        if (this.levelMode == LevelMode.Parkour)
        {
            if ((this.transform.position - this.currentRope.end.position).sqrMagnitude < 0.5f)
            {
                return;
            }
        }

        rb.constraints = kSlidingRigidbodyConstraints;

        isSliding = true;
        isMove = false;
        isFalling = false;
        fallingStartPoint = Vector3.zero;

        this.StopHoverJump();

        if (onStartSlide != null)
        {
            this.onStartSlide.Invoke();
        }

        this.transform.position = targetPosition;


        if (this.levelMode == LevelMode.Free)
        {
            // Free mode stores a positive speed, and Slide applies the facing sign.
            this.speed = this.defaultSpeed;
            this.isFreeModeSliding = true;
            this.isFreeModeSlidingJumping = false;
        }

        this.isConnectedRope = this.currentRope.isConnectedRope;

        if (this.isConnectedRope)
        {
            this.currentSegment = hit.collider.GetComponent<PhysicsItemRopeSegment>();
            this.slideDirection = (this.currentSegment.endPoint - this.currentSegment.startPoint).normalized;
        }
        else
        {
            this.slideDirection = (this.currentRope.end.position - this.currentRope.start.position).normalized;
        }
    }


    IEnumerator IgnoreJumpCoroutine()
    {
        yield return new WaitForSeconds(0.1f);
        this.ignoreNextFrameHoverJump = false;
        this.ignoreJumpCoroutine = null;
    }

    private bool isConnectedRope;
    private PhysicsItemRopeSegment currentSegment;
    private PhysicsItemRope currentRope;

    private Vector3 ropeSegmentEndPoint = Vector3.zero;
    /// <summary>
    /// Moves along the rope each step so the X travel equals speed × step × speedRate: direction
    /// (0.8, -0.6) with speed 6 at 1/120 gives (0.05, -0.0375). Free mode multiplies by facing, so
    /// facing left moves back up the slope. Past the end boundary it starts falling and ends on
    /// ground; past end plus slideEndingOffset it ends the slide and opens the jump window.
    /// </summary>
    void Slide()
    {
        Vector3 local = Vector3.zero;
        local = this.transform.InverseTransformDirection(this.slideDirection);

        Vector3 distance = this.slideDirection * this.speed * Time.fixedDeltaTime * this.speedRate / local.x;

        if (this.levelMode == LevelMode.Free)
        {
            distance.x *= this.GetFreeModePlayerDirection();
            distance.y *= this.GetFreeModePlayerDirection();
        }

        var predictedPosition = this.transform.position + distance;

        if (this.isConnectedRope)
        {
            // On connected ropes, passing the current segment's end X switches to the next
            // segment's direction. Without a next segment the old direction continues.
            if (predictedPosition.x > this.currentSegment.endPoint.x)
            {
                var nextSegment = this.currentSegment.transform.parent.GetComponent<PhysicsItemRope>().FindNextSegment(this.currentSegment.gameObject);
                if (nextSegment != null)
                {
                    this.slideDirection = (nextSegment.endPoint - nextSegment.startPoint).normalized;
                    this.currentSegment = nextSegment;
                }
            }
        }

        var maskOffset = new Vector3(0.1f, 0f, 0f);
        if (this.levelMode == LevelMode.Free)
        {
            maskOffset.x *= this.GetFreeModePlayerDirection();
        }
        // A body-size box at the predicted position looks for obstacles. Stones and boxes decide
        // as in FixedUpdate, and any other hit halts this slide step.
        int length = Physics.OverlapBoxNonAlloc(predictedPosition + maskOffset, new Vector3(0.5f, 0.8f, 0.5f), this.colliderBuffer, this.transform.rotation, this.capsuleCastLayerMask.value, QueryTriggerInteraction.Ignore);
        if (length != 0)
        {
            bool useBreakableStone = true;
            CheckDestructibleWoodenbox(length, ref useBreakableStone);
            CheckBreakableStone(length, ref useBreakableStone);

            if (useBreakableStone)
            {
                return;
            }
        }

        // The boundaries flip to the rope start for a Free-mode player facing left.
        float boundary = this.currentRope.end.position.x;
        float outer = this.currentRope.end.position.x + this.slideEndingOffset;

        bool isMovingTowardsLeft = false;

        if (this.levelMode == LevelMode.Free && this.GetFreeModePlayerDirection() < 0f)
        {
            isMovingTowardsLeft = true;

            boundary = this.currentRope.start.position.x;
            outer = this.currentRope.start.position.x - this.slideEndingOffset;
        }

        if (!isMovingTowardsLeft && predictedPosition.x > boundary ||
            isMovingTowardsLeft && predictedPosition.x < boundary)
        {
            if (!this.isFalling)
            {
                this.isFalling = true;
                this.Falling();
            }

            if (Physics.OverlapSphereNonAlloc(predictedPosition + new Vector3(0f, 0.5f, 0f), 0.5f, colliderBuffer, groundLayerMask.value, QueryTriggerInteraction.Ignore) > 0)
            {
                this.EndSlide();
                return;
            }
        }

        if (!isMovingTowardsLeft && predictedPosition.x > outer ||
            isMovingTowardsLeft && predictedPosition.x < outer)
        {
            this.EndSlide();
            this.allowSlideEndingJump = true;
            // Invoke by name closes the jump window after spanOfAllowingSlideEndingJump seconds.
            this.Invoke("ResetSlideEndingJumpStatus", this.physicsPlayerSettings.spanOfAllowingSlideEndingJump);
            return;
        }

        transform.position += distance;
    }

    void ResetSlideEndingJumpStatus()
    {
        this.allowSlideEndingJump = false;
    }

    /// <summary>
    /// Always clears the Free-mode slide flag. The rest runs only during a slide: it levels
    /// rotation, ends any air hold, restores default constraints and running, and in Free mode sets
    /// the default speed toward the facing side.
    /// </summary>
    public void EndSlide()
    {
        this.isFreeModeSliding = false;

        if (isSliding)
        {
            this.transform.rotation = Quaternion.identity;
            this.ResetAttackingStayOnAirState();
            this.rb.constraints = kDefaultRigidbodyConstraints;
            this.isSliding = false;
            this.isSlidingJumping = false;
            this.ignoreNextFrameHoverJump = false;
            this.isMove = true;

            if (this.levelMode == LevelMode.Free)
            {
                this.speed = this.defaultSpeed * this.GetFreeModePlayerDirection();
            }


            if (this.onEndSlide != null)
            {
                onEndSlide.Invoke();
            }
        }
    }

    #endregion
}
