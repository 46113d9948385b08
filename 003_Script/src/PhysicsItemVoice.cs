using System.Collections.Generic;
using Script.Manager.Level;
using Script.Manager.Level.LevelLoader;
using UnityEngine;

/// <summary>
/// Plays the voice clip recorded for this voice block's source id when the player enters it.
/// The samples come from the level's custom block data and are rebuilt into a clip once per
/// level, shared through AudioProcessor.voiceClips.
/// </summary>
public class PhysicsItemVoice : PhysicsItemBase
{
    private int srcId;
    private AudioSource audioSource;

    void Awake()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.playOnAwake = false;
    }

    public void Init(int srcId)
    {
        this.srcId = srcId;
        audioSource.clip = GetVoiceClip();
    }

    /// <summary>
    /// Null when no voice was recorded for this source id.
    /// </summary>
    private AudioClip GetVoiceClip()
    {
        Dictionary<int, AudioClip> voiceClips = AudioProcessor.instance.voiceClips;
        if (voiceClips.ContainsKey(srcId))
        {
            return voiceClips[srcId];
        }

        var voiceMap = LevelManager.GetInstance().GetLevelHandler().GetCustomBlockData().VoiceBlock;
        if (!voiceMap.ContainsKey(srcId))
        {
            return null;
        }

        float[] samples = new LevelSourceHandler(LevelType.Local, "").GetAudio(voiceMap[srcId].FileName);
        if (samples == null)
        {
            return null;
        }

        AudioClip clip = AudioProcessor.instance.GenerateSampleClip(voiceMap[srcId].FileName, samples);
        voiceClips.Add(srcId, clip);
        return clip;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player") && audioSource.clip != null)
        {
            audioSource.Play();
        }
    }
}
