/*
 * Singleton component, created automatically before the first scene loads, that measures the
 * loudness of playing music, plays back recorded beat taps and records short microphone clips.
 * Loudness comes from one of two sources. If the level's stage data has a waveform, it supplies
 * one RMS value per 1/60 s; otherwise live output samples are read every LateUpdate. GetRMS picks
 * between them through shouldGetOutputData, which HandleAudioWaveForm sets when a level starts
 * playing. Taps are audio times recorded between StartRecordTap and StopRecordTap and sorted on
 * stop. PlayTaps then fires them through onTapBeats, and DrawTapLines draws them as vertical
 * lines, both shifted by the millisecond offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Script.Events.UIEvent;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Module.Stage.Gizmos;
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using UnityEngine.Audio;


public class AudioProcessor : MonoBehaviour
{
    public static AudioProcessor instance;
    
    /// <summary>
    /// Reused buffer for live output samples; ProcessMasterOutput fills all 2048 entries each frame
    /// before computing RMS and peak.
    /// </summary>
    private readonly float[] samples = new float[kSampleSize];
    const string deviceName = null;
    const int kSampleSize = 2048;

    const int kLowFreq = 200;
    const int kLowerMidFreq = 1000;
    const int kHigherMidFreq = 5000;
    const int kHighFreq = 15000;
    const int kRecordingSampleRate = 11025;

    /// <summary>
    /// Clips keyed by int; OnGameLevelDestory destroys every clip and clears the map when edit or
    /// play mode ends.
    /// </summary>
    public Dictionary<int, AudioClip> voiceClips = new Dictionary<int, AudioClip>();
    /// <summary>
    /// Invoked by PlayTaps once for each tap, when playback reaches that tap's offset time.
    /// </summary>
    public Action onTapBeats;
    
    public AudioSource audioSource;
    
    [SerializeField] float currentTempo;
    /// <summary>
    /// Tap times in seconds of audio time. PlayTaps walks them with an index that only moves
    /// forward, so it relies on them being ascending.
    /// </summary>
    [SerializeField] List<float> tapTimes;
    [SerializeField] float masterRMS;
    [SerializeField] float lowFreqRMS;
    [SerializeField] float lowerMidFreqRMS;
    [SerializeField] float higherMidFreqRMS;
    [SerializeField] float highFreqRMS;
    [SerializeField] float masterPeak;

    float prevTime;
    bool isRecordingTap = false;
    /// <summary>
    /// Index of the next tap PlayTaps will fire; it goes back to 0 on entering the music editor
    /// state.
    /// </summary>
    int tapPlayIndex = 0;
    /// <summary>
    /// Offset in milliseconds, added to every tap time for both playback and line positions.
    /// </summary>
    long offset = 0;

    AudioClip sampleClip;
    AudioMixer audioMixer;
    
    private PhysicsProject.GLDraw glDrawer;

    private float[] preProcessedAudioData;

    /// <summary>
    /// True when the level has no preprocessed waveform, so live output must be sampled each frame
    /// instead.
    /// </summary>
    private bool shouldGetOutputData;

    //自动初始化
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Init()
    {
        // Runs before the first scene loads, so instance is set early. The object is hidden from
        // the hierarchy and not saved.
        var go = new GameObject("AudioProcessor");
        go.AddComponent<AudioProcessor>();
        go.hideFlags = HideFlags.HideAndDontSave;
    }

    void Awake()
    {
        instance = this;
        audioMixer = Resources.Load<AudioMixer>("AudioMixer");
        tapTimes = new List<float>();
        voiceClips = new Dictionary<int, AudioClip>();
        GameManager.GetInstance().GameStateChangedEvent += HandleGameStateChanged;
        LevelManager.GetInstance().LevelEditEvent += OnLevelEdit;
        LevelManager.GetInstance().LevelEditQuitEvent += OnGameLevelDestory;
        LevelManager.GetInstance().LevelPlayQuitEvent += OnGameLevelDestory;
        LevelManager.GetInstance().LevelPlayInitedEvent += HandleAudioWaveForm;
        // Entering play from the editor with true reloads the waveform, just like a fresh play
        // start.
        LevelManager.GetInstance().LevelEditPlayEvent += delegate(bool obj)
        {
            if (obj)
            {
                HandleAudioWaveForm();
            }
        };
    }

    void OnLevelEdit()
    {
        // Registered each time editing starts; OnGameLevelDestory removes the same handler.
        Script.GameEditor.Operation.State.GameStateEdit.AddEditEvent("enter_state", OnEnterState);
    }

    void OnEnterState(UgcCore.EventCore.CoreEvent obj)
    {
        if (obj is Script.Events.OperationStateEvent operationStateEvent)
        {
            if (operationStateEvent.State == Script.GameEditor.Operation.State.OperationStateDefine.EditorMusic)
            {
                ResetTapPlayIndex();
            }
        }
    }

    void HandleAudioWaveForm()
    {
        preProcessedAudioData = Script.Manager.Level.LevelManager.GetInstance().GetCurrentLevelStageData()
            .AudioWaveForm;
        // A null or empty waveform falls back to live sampling. For example, an array of 600
        // values covers ten seconds at 60 per second.
        shouldGetOutputData = preProcessedAudioData == null || preProcessedAudioData.Length == 0;
    }
    
    void HandleGameStateChanged(Script.Manager.Game.State.GameStateDefine gameStatePhase)
    {
        // Unsubscribes itself, so the confirm_edit_music listener is added only on the first game
        // state change.
        GameManager.GetInstance().GameStateChangedEvent -= HandleGameStateChanged;
        GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().AddEventListener("confirm_edit_music", obj =>
        {
            DrawTapLines();
        });
    }

    float GetPreProcessedRMS()
    {
        if (AudioManager.GetInstance().IsPlaying())
        {
            // Maps audio time to a 1/60 s bucket, so 2.5 s gives index 150. Times beyond the array
            // give 0.
            int index = Mathf.RoundToInt(AudioManager.GetInstance().GetCurrentAudioTime() / (1/ 60f));
            if (index >= preProcessedAudioData.Length)
            {
                return 0;
            }
            return preProcessedAudioData[index];
        }

        return 0;
    }

    public List<float> PreProcessRawData(float[] data, int frequency, int channels)
    {
        // One chunk holds 1/60 s of interleaved samples. For example, 44100 Hz stereo gives 44100
        // * 2 / 60 = 1470 values, which matches the 60-per-second lookup in GetPreProcessedRMS.
        int chunkSize = frequency * channels / 60;
        List<float> preProcessedData = new List<float>();
        for (int i = 0; i < data.Length; i += chunkSize)
        {
            float[] curData = new float[chunkSize];
            for (int j = 0; j < curData.Length; j++)
            {
                int dataIndex = i + j;
                // The last chunk may be short; its unfilled tail stays zero, which lowers that
                // chunk's RMS.
                if (dataIndex >= data.Length)
                {
                    break;
                }
                curData[j] = data[dataIndex];
            }
            float rms = ComputeRMS(curData);
            preProcessedData.Add(rms);
        }
        return preProcessedData;
    }

    public List<float> PreProcessRawData(AudioClip audioClip)
    {
        // Reads the interleaved samples of every channel in one call, then reduces them to one RMS
        // value per 1/60 s.
        float[] data = new float[audioClip.samples * audioClip.channels];
        audioClip.GetData(data, 0);
        return PreProcessRawData(data, audioClip.frequency, audioClip.channels);
    }

    void LateUpdate()
    {
        if (shouldGetOutputData)
        {
            // Live sampling runs only without a waveform; tap playback runs every frame either
            // way.
            ProcessMasterOutput();
        }
        PlayTaps();
    }

    void ProcessMasterOutput()
    {
        AudioManager.GetInstance().GetOutputData(samples, 0);
        masterRMS = ComputeRMS(samples);  // "Root Mean Square" : the average volume of the audio
        masterPeak = ComputePeak();
    }

    float ConvertTodB(float val)
    {
        // Converts a linear amplitude to decibels: 1 gives 0 dB and 0.1 gives -20 dB.
        return 20 * Mathf.Log10(val);
    }

    public void StartRecordTap()
    {
        isRecordingTap = true;
    }

    public void StopRecordTap()
    {
        isRecordingTap = false;
        if (tapTimes.Count != 0)
        {
            // Sorting keeps the list ascending, which PlayTaps needs because its index never moves
            // backward.
            tapTimes.Sort();
        }        
    }

    public void ClearTaps()
    {
        tapTimes.Clear();
    }

    public void TapForBPM()
    {
        // A tap is accepted only while recording and while music plays, and is stored as the
        // current audio time.
        if (!isRecordingTap || !AudioManager.GetInstance().IsPlaying()) return;
        tapTimes.Add(AudioManager.GetInstance().GetCurrentAudioTime());
    }

    void ComputeBPM()
    {
        if (tapTimes.Count == 1)
        {
            prevTime = AudioManager.GetInstance().GetCurrentAudioTime();
            return;
        }
        // Taps per minute over the time since the first tap was seen; for example, 8 taps over 4 s
        // gives 120.
        currentTempo = 60 * tapTimes.Count / (AudioManager.GetInstance().GetCurrentAudioTime() - prevTime);
    }

    string GetFormattedTime(float time)
    {
        int minutes = Mathf.FloorToInt(time / 60f);
        // For example, 75.4 s gives 1 minute and 15 seconds, shown as 1:15, and 5 s shows as 0:05.
        int seconds = Mathf.FloorToInt(time % 60f);
        string formattedSeconds = seconds < 10 ? "0" + seconds : seconds.ToString();
        return minutes + ":" + formattedSeconds;
    }

    public string GetCurrentTime()
    {
        return GetFormattedTime(AudioManager.GetInstance().GetCurrentAudioTime());
    }

    public string GetLength()
    {
        return GetFormattedTime(AudioManager.GetInstance().GetLoadedAudioLength());
    }

    public float ComputePeak()
    {
        // Mean of absolute sample values over the whole buffer; for example, samples 0.5, -0.5, 0
        // and 0 give 0.25.
        var average = 0f;
        foreach (var f in samples)
        {
            average += Mathf.Abs(f);
        }
        return average = average / samples.Length;
    }

    float ComputeRMS(float[] data)
    {
        float sumOfSquares = 0.0f;
        foreach (var f in data)
        {
            sumOfSquares += (f * f);
        }
        // Square root of the mean square; for example, samples 0.5, -0.5, 0.5 and -0.5 give 0.5.
        return Mathf.Sqrt(sumOfSquares / data.Length);
    }

    public List<float> GetTapTimes()
    {
        return tapTimes;
    }

    public void SetTapTimeList(List<float> list)
    {
        // Stores the given list itself, so later taps and sorts also change the caller's list.
        tapTimes = list;
    }

    public float GetRMS(AudioDetectType audioDetectType = AudioDetectType.Master)
    {
        // Returns 0 whenever music is not playing. Otherwise it returns either the live value from
        // the last LateUpdate or the waveform bucket for the current time.
        if (!AudioManager.GetInstance().IsPlaying())
        {
            return 0f;
        }
        if (shouldGetOutputData)
        {
            return masterRMS;
        }
        return GetPreProcessedRMS();
    }

    public float GetMasterPeak()
    {
        return masterPeak;
    }

    public void PlayTaps()
    {
        // Fires at most one tap per frame, so taps that fall within the same frame fire on
        // consecutive frames.
        if (tapTimes.Count == 0 || tapPlayIndex >= tapTimes.Count) return;
        if (!AudioManager.GetInstance().IsPlaying()) return;
        var startTime = LevelManager.GetInstance().GetCurrentLevelInfo().AudioSavedInfoData.StartTime;
        // Offset is in milliseconds: with 250 ms, a tap at 3.0 s fires once audio time reaches
        // 3.25 s.
        var tapTime = offset / 1000.0f + tapTimes[tapPlayIndex];
        // Taps before the level's start time are skipped without firing, one per frame.
        if (tapTime < startTime)
        {
            tapPlayIndex++;
            return;
        }

        float time = AudioManager.GetInstance().GetCurrentAudioTime();
        // Approximately also accepts times that are equal within float tolerance.
        if (time > tapTime || Mathf.Approximately(time, tapTime))
        {
            tapPlayIndex++;
            onTapBeats?.Invoke();
        }
    }

    public void ResetTapPlayIndex()
    {
        tapPlayIndex = 0;
    }

    public bool ShouldPlayTapBeat()
    {
        return tapTimes != null && tapTimes.Count > 0;
    }

    public void SetOffset(long val)
    {
        offset = val;
    }

    public long GetOffset()
    {
        return offset;
    }
    
    public void DrawTapLines()
    {
        // The drawer is taken from the stage gizmos on the first draw and then cached.
        if (glDrawer == null)
        {
            glDrawer = GameManager.GetInstance().GetApplication().AppStage
                .GetGizmos<StageAudioProcessorGizmos>().GetGLDrawer();
        }

        List<Vector3> points = new List<Vector3>();

        var speed = LevelManager.GetInstance().GetCurrentLevelPlayerSpeed();
        tapTimes.ForEach(time =>
        {
            var startTime = LevelManager.GetInstance().GetCurrentLevelInfo().AudioSavedInfoData.StartTime;
            // x = (offset + time - start) * speed. For example, offset 500 ms, tap 4 s, start 1 s
            // and speed 10 give 35. Each tap becomes a segment from y 0 to 100 at z 4, added as a
            // bottom/top pair.
            var posX = (offset / 1000.0f) * speed + (time - startTime) * speed;
            Vector3 lineBottom = new Vector3(posX, 0, 4);
            Vector3 lineTop = new Vector3(posX, 100, 4);
            
            points.Add(lineBottom);
            points.Add(lineTop);
        });
        
        // Hands the drawer the full list of point pairs in one call.
        glDrawer.SetPoints(points);
    }

    IEnumerator RequestPermission()
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
        if (Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            Debug.Log("Microphone found");
        }
        else
        {
            Debug.Log("Microphone not found");
        }
    }

    public void ApplyAudioMixerGroup(AudioSource audioSource)
    {
        // Routes the source to the first group matching Master in the mixer loaded in Awake.
        audioSource.outputAudioMixerGroup = audioMixer.FindMatchingGroups("Master")[0];
    }

    public void StartRecord()
    {
        // Needs at least one device and granted permission; otherwise it logs a warning and
        // returns.
        if (Microphone.devices.Length == 0 || !Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            Debug.LogWarning("Microphone not found.");
            return;
        }

        // Adds an AudioSource on first use and reuses it afterwards.
        if (GetComponent<AudioSource>() == null)
        {
            gameObject.AddComponent<AudioSource>();
        }

        audioSource = GetComponent<AudioSource>();
        ApplyAudioMixerGroup(audioSource);
        audioSource.Stop();
        sampleClip = AudioClip.Create("Recording", 44100 * 3 / 4, 1, kRecordingSampleRate, false);
        // Records up to 3 seconds of mono audio at 11025 Hz from the default device without
        // looping, so recording ends on its own.
        sampleClip = Microphone.Start(null, false, 3, kRecordingSampleRate);
        audioSource.clip = sampleClip;
        // Spins until the microphone reports a write position above zero, and only then starts
        // playback.
        while (Microphone.GetPosition(null) <= 0) { }
        audioSource.Play();
    }

    public void StopRecord()
    {
        // Detaches the mixer group before ending the recording, so later playback of the clip goes
        // straight to the output.
        audioSource.outputAudioMixerGroup = null;
        if (Microphone.IsRecording(null))
        {
            Microphone.End(null);
            audioSource.Stop();
        }
    }

    public void RestoreGameAudioSource()
    {
        if (audioSource != null)
        {
            audioSource.Stop();
        }
    }

    public float[] GetSampleClipData()
    {
        // Sized from sampleClip but read from the source's clip, which StartRecord set to the same
        // recording.
        float[] data = new float[sampleClip.samples * sampleClip.channels];
        audioSource.clip.GetData(data, 0);
        return data;
    }

    public AudioClip GenerateSampleClip(string sampleName, float[] samples)
    {
        // Builds a mono clip at the recording rate; for example, 33075 samples make 3 s.
        AudioClip audioClip = AudioClip.Create(sampleName, samples.Length, 1, kRecordingSampleRate, false);
        audioClip.SetData(samples, 0);
        return audioClip;
    }

    void OnGameLevelDestory()
    {
        Script.GameEditor.Operation.State.GameStateEdit.RemoveEditEvent("enter_state", OnEnterState);
        foreach (KeyValuePair<int, AudioClip> voiceClip in voiceClips)
        {
            // Destroying each clip frees its audio data before the map is cleared.
            Destroy(voiceClip.Value);
        }
        voiceClips.Clear();

    }
}
