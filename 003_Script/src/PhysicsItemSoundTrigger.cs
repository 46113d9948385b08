/*
 * Plays a configured clip from an AudioSource added in Awake. In normal mode it plays once on each
 * entry. In jump mode it plays once for each jump the player starts while inside the trigger.
 * Leaving the trigger resets both the entry flag and the jump flag.
 */
using PhysicsProject;
using UnityEngine;

public class PhysicsItemSoundTrigger : PhysicsItemBase
{
    public BoxCollider boxCollider;

    public PhysicsSoundTriggerSettings physicsSoundTriggerSettings;

    bool isInside;
    bool jumpSoundPlayed;
    bool isJumpMode => physicsSoundTriggerSettings.isJumpMode;
    AudioClip audioClip => physicsSoundTriggerSettings.audioClip;

    AudioSource audioSource;

    private void Awake()
    {
        boxCollider = gameObject.AddComponent<BoxCollider>();
        boxCollider.isTrigger = true;
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
    }

    private void OnEnable()
    {
        boxCollider.enabled = true;
    }

    private void OnDisable()
    {
        boxCollider.enabled = false;
    }

    public override void Init(UgcCore.ObjectCore.Logic.CoreObject coreObject)
    {
        base.Init(coreObject);
        // Settings assigned in the inspector are kept as they are. The volume and clip preload are
        // only applied when the settings come from the core object.
        if (physicsSoundTriggerSettings == null)
        {
            physicsSoundTriggerSettings = _coreObject.GetConfigData<PhysicsSoundTriggerSettings>();
            audioSource.volume = physicsSoundTriggerSettings.volume;
            if (audioClip != null)
            {
                // Loads the clip data ahead of time so the first play does not wait on loading.
                audioClip.LoadAudioData();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // isInside lets repeated enters by the player play the sound only once until they exit.
        if (other.CompareTag("Player") && !isInside)
        {
            isInside = true;
            if (!isJumpMode)
            {
                PlaySound();
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            isInside = false;
            jumpSoundPlayed = false;
        }
    }

    private void OnTriggerStay(Collider other)
    {
        // Runs every physics step while the player is inside; the sound plays once per jump.
        if (isJumpMode && other.CompareTag("Player"))
        {
            if (PlayerController.instance.GetIsJump())
            {
                if (!jumpSoundPlayed)
                {
                    jumpSoundPlayed = true;
                    PlaySound();
                }
            }
            else
            {
                // Clearing the flag once the player is no longer jumping re-arms the sound for the
                // next jump.
                jumpSoundPlayed = false;
            }
        }
    }

    private void PlaySound()
    {
        if (audioClip != null)
        {
            // PlayOneShot allows a new play to overlap one that is still sounding instead of
            // cutting it off.
            audioSource.PlayOneShot(audioClip);
        }
    }
}
