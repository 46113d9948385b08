/*
 * Hold-to-record panel for a short voice clip, using the shared AudioProcessor. Pressing starts a
 * microphone recording. Releasing, or the clip running out, stops it and plays the result three
 * times. Confirming saves the samples into the first free audio slot of the level's custom block
 * data and dispatches a custom_block_confirm event. isRecorded decides whether confirming saves
 * anything, and isRecording keeps the stop logic from running twice.
 */
using System.Collections;
using Script.Events.UIEvent;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;
using LevelLoader = Script.Manager.Level.LevelLoader;

public class AudioRecorderPanel : Script.UILogic.Common.CommonPanel
{
    bool isRecording;
    int selectedIdx = -1;

    public Toggle[] toggles;
    public Button recordBtn;
    public Text timeText;
    public Sprite startRecordSprite;
    public Sprite onRecordingSprite;
    public Sprite restartRecordSprite;

    public Button ConfirmBtn;

    /// <summary>
    /// Always reads the current singleton, so the panel uses the processor's AudioSource rather
    /// than one of its own.
    /// </summary>
    AudioProcessor audioProcessor => AudioProcessor.instance;
    AudioSource audioSource => audioProcessor.audioSource;
    public RectTransform meterLeftBar;
    public RectTransform meterRightBar;

    private static Material material;
    /// <summary>
    /// Set when a recording starts and cleared after saving; confirming without it only closes the
    /// panel.
    /// </summary>
    private bool isRecorded=false;

    protected override void OnInited()
    {
        base.OnInited();
        ConfirmBtn.onClick.AddListener(OnConfirm);
    }

    private void OnConfirm()
    {
        AudioManager.GetInstance().PlayUIAudioEffect(Script.Config.ConfigData.UIAudioEvent.CLICK);
        if (!isRecorded)
        {
            Close();
            return;
        }
        var levelHandler = LevelManager.GetInstance().GetLocalLevelHandler();
        var customBlockData = levelHandler.GetCustomBlockData() ?? new LevelCustomBlock();
        var voiceData = customBlockData.VoiceBlock;
        var voiceEditDataList = DataConfigManager.GetInstance()
            .GetConfigData<CustomEditSourceListData>("edit_source_custom_page_list")
            .GetEditSourceItemDatasByType(CustomEditSourceType.Audio);
        var saveSrcId = 0;
        // Takes the first configured audio slot id that has no saved item yet. If every slot is
        // used, nothing is added and the event reports id 0.
        foreach (var configData in voiceEditDataList)
        {
            if (!voiceData.ContainsKey(configData.SrcId))
            {
                // Saves the recorded samples through a local level source handler and keeps the
                // returned name as the item's file name.
                var sampleName = new LevelSourceHandler(LevelLoader.LevelType.Local, "")
                    .SaveAudio(audioProcessor.GetSampleClipData());
                var customBlockSaveItem = new CustomBlockSaveItem
                {
                    SrcId = configData.SrcId,
                    FileName = sampleName
                };
                saveSrcId = configData.SrcId;
                voiceData.Add(configData.SrcId, customBlockSaveItem);
                break;
            }
        }
        // The block data is saved even when no slot was free.
        levelHandler.SaveCustomBlockData(customBlockData);
        isRecorded = false;
        _uiEventCenter.DispatchEvent(new CustomBlockEvent("custom_block_confirm", saveSrcId, CustomType.Voice));
        Close();
    }

    protected override void OnShow()
    {
        base.OnShow();
        recordBtn.GetComponent<Image>().sprite = startRecordSprite;
        // Without permission it shows a prompt and requests access in a coroutine; the panel stays
        // open.
        if (!Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            PromptText.Show("麦克风权限没有开启", 0.5f, 1.5f);
            StartCoroutine(RequestAuthor());
        }
    }
    
    IEnumerator RequestAuthor()
    {
        yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
        if (Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            PromptText.Show("开启麦克风权限", 0.5f, 1.5f);
        }
        else
        {
            PromptText.Show("未授权麦克风", 0.5f, 1.5f);
        }
    }

    void OnEnable()
    {
        // Moves the panel to the end of its parent so it draws above sibling UI.
        transform.SetAsLastSibling();
    }

    void OnDisable()
    {
        // Stops playback loops and permission requests, and halts the shared source so nothing
        // keeps playing after the panel is hidden.
        StopAllCoroutines();
        audioProcessor.RestoreGameAudioSource();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
    
    public void OnRecordBtnPress()
    {
        recordBtn.GetComponent<Image>().sprite = onRecordingSprite;
        StartRecord();
    }

    public void OnRecordBtnRelease()
    {
        StopRecord();
    }

    void StartRecord()
    {
        if (Microphone.devices.Length == 0)
        {
            PromptText.Show("没有检测到麦克风", 0.5f, 1.5f);
            return;
        }
        if (!Application.HasUserAuthorization(UserAuthorization.Microphone))
        {
            PromptText.Show("麦克风权限没有开启", 0.5f, 1.5f);
            StartCoroutine(RequestAuthor());
            return;
        }

        // Marks the panel as having a recording; StopAllCoroutines cuts off any playback loop
        // still running from an earlier take.
        isRecorded = true;
        StopAllCoroutines();
        isRecording = true;
        audioProcessor.StartRecord();
    }

    void StopRecord()
    {
        // Both the release handler and the auto-stop in Update can reach this, so the flag makes
        // the second call do nothing.
        if (!isRecording) return;
        isRecording = false;
        recordBtn.GetComponent<Image>().sprite = restartRecordSprite;
        // A zero scale collapses both meter bars.
        meterLeftBar.localScale = meterRightBar.localScale = Vector3.zero;
        audioProcessor.StopRecord();
        StartCoroutine(PlayRecordedSound(3));
    }

    IEnumerator PlayRecordedSound(int times)
    {
        // Waits one clip length between plays, so a 3 s clip starts at 0, 3 and 6 s.
        WaitForSeconds wait = new WaitForSeconds(audioSource.clip.length);
        timeText.text = "0:00";
        for (int i = 0; i < times; i++)
        {
            audioSource.Play();
            yield return wait;
        }
    }

    void Update()
    {
        if (isRecording)
        {
            timeText.text = audioProcessor.GetCurrentTime();
            float peak = audioProcessor.GetMasterPeak();
            // The peak scales the bars horizontally, so 0.25 gives a quarter-width bar.
            meterLeftBar.localScale = meterRightBar.localScale = new Vector3(peak, 1, 1);
        }
        // The non-looping 3 s clip stops playing when it ends, which ends the recording
        // automatically.
        if (isRecording && !audioSource.isPlaying)
        {
            StopRecord();
        }
    }
}
