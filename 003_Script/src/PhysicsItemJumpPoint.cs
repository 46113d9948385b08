/*
 * Handles a jump pad. Trigger enter and exit track whether the player is standing on it. While
 * enabled, it listens to the player's onProcessJump event, and the first request made while the
 * player is inside launches them with the configured power. After a launch, a destroying pad swaps
 * its texture and later hides its mesh and stops listening. A reusable pad re-arms after
 * jumpInterval, but only while the player is in free mode. OnEnable and OnDisable pair the event
 * subscription and reset the flags, and OnDisable also restores the original look.
 */
using System;
using PhysicsProject;
using UnityEngine;

public class PhysicsItemJumpPoint : PhysicsItemBase
{
    public event Action onActivate;
    
    public BoxCollider boxCollider;
    
    private PhysicsJumpPointSettings physicsJumpPointSettings;
    
    /// <summary>
    /// Blocks further jumps until it is reset by ResetTrigger, HideMeshRenderer or an
    /// enable/disable cycle.
    /// </summary>
    private bool isTriggered;
    private bool isPlayerStay;
    private float jumpPower;
    private float jumpInterval;
    private GameObject effect;

    void Awake()
    {
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
    }

    public override void Init(UgcCore.ObjectCore.Logic.CoreObject coreObject)
    {
        base.Init(coreObject);
        physicsJumpPointSettings = _coreObject.GetConfigData<PhysicsJumpPointSettings>();
        jumpPower = _coreObject.GetConfigData<PhysicsJumpPointSettings>().jumpPower;
        jumpInterval = _coreObject.GetConfigData<PhysicsJumpPointSettings>().jumpInterval;
        // The search includes this object itself. Each transform named "effect" starts its
        // particle system, and the last one found is kept for later jumps.
        Transform[] allTransforms = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform tra in allTransforms)
        {
            if (tra.name == "effect")
            {
                effect = tra.gameObject;
                if (effect != null)
                {
                    effect.GetComponent<ParticleSystem>().Play();
                }
            }
        }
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

    private void OnProcessJump()
    {
        // A jump request only launches the player while they are inside the trigger and the pad is
        // armed.
        if (isPlayerStay && !isTriggered)
        {
            isTriggered = true;
            // The player's airborne-attack state is reset before the pad jump is applied.
            PlayerController.instance.ResetAttackingStayOnAirState();
            PlayerController.instance.Jump(jumpPower);
            if (effect != null)
            {
                effect.GetComponent<ParticleSystem>().Play();
            }

            PlayerController.instance.onJumpPointJump?.Invoke();
            onActivate?.Invoke();
            if (physicsJumpPointSettings.shouldDestory)
            {
                if (gameObject.transform.GetComponentInChildren<SpriteRenderer>(true) != null)
                {
                    SpriteRenderer[] spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>(true);
                    // Swaps to the sprite named "texture2", if there is one.
                    SpriteRenderer texture2 = Array.Find(spriteRenderers, obj => obj.name == "texture2");
                    if (texture2 != null)
                    {
                        GetComponentInChildren<SkinnedMeshRenderer>().material.mainTexture = texture2.sprite.texture;
                    }
                }

                // HideMeshRenderer runs destoryAfterSeconds later, so the swapped texture shows
                // for that long.
                Invoke(nameof(HideMeshRenderer), physicsJumpPointSettings.destoryAfterSeconds);
            }
            else
            {
                // Outside free mode a reusable pad is never re-armed here and stays used until it
                // is disabled and enabled again.
                if (PlayerController.instance.IsFreeMode())
                {
                    Invoke(nameof(ResetTrigger), jumpInterval);
                }
            }
        }
    }

    public void HideMeshRenderer()
    {
        if (physicsJumpPointSettings.shouldDestory)
        {
            SkinnedMeshRenderer meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            if (meshRenderer != null)
            {
                meshRenderer.enabled = false;
            }
        }

        {
            // Stops listening and turns off the trigger, so a used destroying pad cannot fire
            // again until it is re-enabled.
            PlayerController.instance.onProcessJump -= OnProcessJump;
            boxCollider.enabled = false;
            isTriggered = false;
            isPlayerStay = false;
        }
    }

    private void ResetTrigger()
    {
        isTriggered = false;
    }

    private void OnEnable()
    {
        // The subscription is matched by the removal in OnDisable, so each enabled pad has exactly
        // one handler on the player.
        PlayerController.instance.onProcessJump += OnProcessJump;
        boxCollider.enabled = true;
        isTriggered = false;
        isPlayerStay = false;
    }

    private void OnDisable()
    {
        if (physicsJumpPointSettings.shouldDestory)
        {
            SkinnedMeshRenderer meshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
            if (meshRenderer != null)
            {
                // Undoes what a destroying jump did: the mesh is shown again and the texture goes
                // back to the sprite named "texture1".
                meshRenderer.enabled = true;
                
                SpriteRenderer[] spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>(true);
                SpriteRenderer texture1 = Array.Find(spriteRenderers, obj => obj.name == "texture1");
                if (texture1 != null)
                {
                    meshRenderer.material.mainTexture = texture1.sprite.texture;
                }
            }
        }
        {
            PlayerController.instance.onProcessJump -= OnProcessJump;
            boxCollider.enabled = false;
            isTriggered = false;
            isPlayerStay = false;
        }
    }
}
