/*
 * Runs a rhythm-timing block. Once the game has started, Update watches the camera's left view
 * line, and when it comes within withinDistance of the target (shifted by offset) the ring effect
 * is shown. The Scale coroutine then shrinks and fades the ring in until the line reaches the
 * target. A trigger placed at the target tracks whether the player is inside, and the first jump
 * made inside it is graded perfect, good or not bad by its distance from the target. Init must run
 * before SetTarget, and both must run before the block is live, because OnEnable, Update and the
 * grading all read target; OnDisable hides the effects and re-arms grading.
 */
using System;
using System.Collections;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

public class PhysicsItemBeatBlock : PhysicsItemBase
{
    private PhysicsBeatBlockSettings physicsBeatBlockSettings;
    private Transform target;

    [SerializeField] private GameObject effect;
    [SerializeField] private GameObject perfectEffect;
    [SerializeField] private GameObject goodEffect;
    [SerializeField] private GameObject notBadEffect;

    private Material effectMat;

    public event Action onActivate;

    private bool shouldCheckJump;
    private bool isPlayerStay;

    /// <summary>
    /// Full-size ring scale used when resetting: the diameter is twice maxRadius.
    /// </summary>
    private Vector3 originScale => new Vector3(
        physicsBeatBlockSettings.maxRadius * 2f,
        physicsBeatBlockSettings.maxRadius * 2f, 0f);

    private UgcCore.CameraCore.GameCamera _camera;
    public override void Init(CoreObject coreObject)
    {
        base.Init(coreObject);
        _camera = Script.Manager.Game.GameManager.GetInstance().GetApplication().AppCamera;
        physicsBeatBlockSettings = _coreObject.GetConfigData<PhysicsBeatBlockSettings>();
        // Creates the trigger object whose handler is wired below; its box takes size and center
        // from the settings.
        CreateTriggerGameObject(false);
        physicsTriggerHandler.onTriggerEnter = OnTriggerEnter;
        physicsTriggerHandler.onTriggerExit = OnTriggerExit;
        physicsTriggerHandler.boxCollider.size = physicsBeatBlockSettings.size;
        physicsTriggerHandler.boxCollider.center = physicsBeatBlockSettings.center;

        // Inactive children are included so effects that start hidden are still found; each child
        // is matched by exact name, and a later child with the same name overwrites an earlier
        // one.
        var transforms = GetComponentsInChildren<Transform>(true);

        foreach (Transform t in transforms)
        {
            if (t.name == "effect_trigger")
            {
                effect = t.gameObject;
                // Scale tints this material every frame, so the child named effect_trigger must
                // carry a MeshRenderer.
                effectMat = effect.GetComponent<MeshRenderer>().material;
            }
            else if (t.name == "perfect_trigger")
            {
                perfectEffect = t.gameObject;
            }
            else if (t.name == "good_trigger")
            {
                goodEffect = t.gameObject;
            }
            else if (t.name == "notbad_trigger")
            {
                notBadEffect = t.gameObject;
            }
        }
    }

    public void SetTarget(Transform target)
    {
        this.target = target;
        // The trigger is moved to the target rather than to this object, so the player is detected
        // around the point being timed.
        triggerObject.transform.position = target.position;
        triggerObject.transform.rotation = target.rotation;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerStay = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isPlayerStay = false;
        }
    }

    void HandleOnJump()
    {
        // Only the first jump inside the trigger is graded; shouldCheckJump stays false until
        // Reset runs on disable.
        if (isPlayerStay && shouldCheckJump)
        {
            shouldCheckJump = false;

            var checkPoint = PlayerController.instance.transform.position;
            // The player's x is replaced by the camera's left line plus checkPointOffset, while
            // the player's y and z are kept, so the grade measures how far the scrolling line is
            // from the target.
            checkPoint.x = _camera.GetLeftViewLine() + physicsBeatBlockSettings.checkPointOffset;

            var distance = (target.position - checkPoint).magnitude;
            
            // Example with perfectValue 0.5 and goodValue 1.5: a distance of 0.3 is perfect, 1.0
            // is good and 2.0 is not bad; a distance exactly equal to perfectValue passes neither
            // of the first two tests and falls to not bad.
            if (distance < physicsBeatBlockSettings.perfectValue)
            {
                perfectEffect.SetActive(true);
            }
            else if (distance > physicsBeatBlockSettings.perfectValue && distance < physicsBeatBlockSettings.goodValue)
            {
                goodEffect.SetActive(true);
            }
            else
            {
                notBadEffect.SetActive(true);
            }
        }
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the jump handler attached only
        // while the block is enabled.
        PlayerController.instance.onJump += HandleOnJump;

        // triggerObject is null until Init has run, so an enable that comes before setup skips the
        // trigger placement.
        if (triggerObject != null)
        {
            triggerObject.SetActive(true);
            triggerObject.transform.position = target.position;
            triggerObject.transform.rotation = target.rotation;
        }
    }

    void OnDisable()
    {
        PlayerController.instance.onJump -= HandleOnJump;

        if (triggerObject != null)
        {
            triggerObject.SetActive(false);
        }

        // Reset stops the Scale coroutine, hides every effect and re-arms jump grading for the
        // next enable.
        Reset();
    }

    void Reset()
    {
        StopAllCoroutines();

        if (effect != null)
        {
            effect.SetActive(false);
            effect.transform.localScale = originScale;
        }

        if (goodEffect != null)
        {
            goodEffect.SetActive(false);
        }
        
        if (notBadEffect != null)
        {
            notBadEffect.SetActive(false);
        }
        
        if (perfectEffect != null)
        {
            perfectEffect.SetActive(false);
        }

        shouldCheckJump = true;
        isPlayerStay = false;
    }

    void Update()
    {
        if (!PlayerController.instance.IsGameStarted())
            return;
        
        // leftPoint is where activation begins: withinDistance before the target along x.
        var leftPoint = target.position.x - physicsBeatBlockSettings.withinDistance;
        // The activeSelf check makes this fire only once; the effect stays shown until Reset hides
        // it.
        if (_camera.GetLeftViewLine() + physicsBeatBlockSettings.offset > leftPoint && !effect.activeSelf)
        {
            Activate();
        }
    }

    void Activate()
    {
        effect.SetActive(true);
        StartCoroutine(Scale());
        onActivate?.Invoke();
    }
    
    IEnumerator Scale()
    {
        while (true)
        {
            // The distance is negative while the line is short of the target. For example,
            // withinDistance 4 and distance -1 give val 0.25, so the radius sits a quarter of the
            // way from minRadius to maxRadius and alpha is 0.75.
            var distance = _camera.GetLeftViewLine() + physicsBeatBlockSettings.offset - target.position.x;

            // Once the line passes the target, the loop ends and the ring is left at minRadius
            // with full opacity.
            if (distance > 0f)
                break;

            var val = Mathf.Abs(distance) / physicsBeatBlockSettings.withinDistance;
            var w = Mathf.Lerp(physicsBeatBlockSettings.minRadius, physicsBeatBlockSettings.maxRadius, val);
            effect.transform.localScale = new Vector3(w * 2f, w * 2f, 1f);

            var color = Color.white;
            color.a = 1f - val;
            effectMat.SetColor("_TintColor", color);

            yield return null;
        }

        effectMat.SetColor("_TintColor", Color.white);
        effect.transform.localScale = new Vector3(physicsBeatBlockSettings.minRadius * 2f, physicsBeatBlockSettings.minRadius * 2f, 1f);
    }
}
