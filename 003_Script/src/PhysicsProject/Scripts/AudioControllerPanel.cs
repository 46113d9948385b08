/*
 * Panel for playing the level's audio and recording taps over it. The flags recordTap, isPlaying,
 * isPaused and bEnablePause decide what each button does. While recording, play, pause, stop and
 * clear are all ignored. Update refreshes the time labels and the slider, counts mouse taps inside
 * the tap area while recording, and resets the flags once playback ends. OnEnable resets the panel
 * each time it is shown after init. OnDisable redraws the gizmo lines and unsubscribes from tap
 * events.
 */
using DG.Tweening;
using PhysicsProject;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Module.Stage.Gizmos;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;
using Util;

namespace PhysicsProject.Scripts
{
    public class AudioControllerPanel : CommonPanel
    {
        public RectTransform tapAreaRectTransform;
        public Text currentTimeLable;
        public Text totalTimeLable;
        public Slider slider;
        public InputField offsetInputField;
        public Image tapRecordImage;
        public Sprite stopRecordSprite;
        public Image playImage;
        public Sprite pausePlaySprite;

        private Sprite startRecordSprite;
        private Sprite startPlaySprite;

        private bool recordTap = false;
        private bool bInitComplete = false;
        private bool bEnablePause = false;
        private bool isPlaying = false;
        private bool isPaused = false;

        /// <summary>
        /// Read through the level manager on every access, so changes to the saved start and end
        /// times are used by the next Play.
        /// </summary>
        private float startTime
        {
            get { return Script.Manager.Level.LevelManager.GetInstance().GetCurrentLevelInfo().AudioSavedInfoData.StartTime; }
        }

        private float endTime
        {
            get { return Script.Manager.Level.LevelManager.GetInstance().GetCurrentLevelInfo().AudioSavedInfoData.EndTime; }
        }

        /// <summary>
        /// Stores the first sprites of the record and play images so they can be restored later.
        /// bInitComplete lets OnEnable and OnDisable skip any call made before init.
        /// </summary>
        protected override void OnInited()
        {
            base.OnInited();
            bInitComplete = true;
            startRecordSprite = tapRecordImage.sprite;
            startPlaySprite = playImage.sprite;
            _uiEventCenter.AddEventListener(AudioControllerPanelEvent.OpenAudioControllerPanel, OnOpenPanel);
        }

        private void OnOpenPanel(UgcCore.EventCore.CoreEvent obj)
        {
            Show();
        }

        void OnEnable()
        {
            if (!bInitComplete)
                return;
            // An offset within 0.0001 of zero is shown as an empty field instead of a number.
            if (Mathf.Abs(AudioProcessor.instance.GetOffset()) <= 0.0001f)
            {
                offsetInputField.text = "";
            }
            else
            {
                offsetInputField.text = AudioProcessor.instance.GetOffset().ToString();
            }

            gameObject.transform.SetAsLastSibling();

            // Pairs with the unsubscribe in OnDisable, so showing the panel again does not add the
            // handler twice.
            AudioProcessor.instance.onTapBeats += OnTapBeats;
            currentTimeLable.text = "00:00";
            totalTimeLable.text = UtilTime.MusicLengthBySecond(AudioManager.GetInstance().GetLoadedAudioLength());
            recordTap = false;
            slider.value = 0;
            TipObj.SetActive(false);
            isPlaying = false;
        }
        void OnDisable()
        {
            if (!bInitComplete)
                return;
            GameManager.GetInstance().GetApplication().AppStage.GetGizmos<StageAudioProcessorGizmos>().DrawLines();
            AudioProcessor.instance.onTapBeats -= OnTapBeats;
        }
        /// <summary>
        /// Flashes the tap area red when a beat event arrives while not recording. Update sets it
        /// back to white on its next run.
        /// </summary>
        private void OnTapBeats()
        {
            if (!recordTap)
            {
                tapAreaRectTransform.GetComponent<Image>().color = Color.red;
            }
        }

        /// <summary>
        /// bEnablePause is true while playback runs, so the same button pauses then and plays
        /// otherwise.
        /// </summary>
        public void CheckPlay()
        {
            if (bEnablePause)
            {
                Pause();
            }
            else
            {
                Play();
            }
        }
        /// <summary>
        /// Ignored while recording. A paused clip resumes where it stopped. Otherwise the tap
        /// playback index is rewound and the saved start–end window plays from the beginning.
        /// </summary>
        public void Play()
        {
            if (recordTap == false)
            {
                offsetInputField.readOnly = true;
                isPlaying = true;
                if (isPaused)
                {
                    isPaused = false;
                    AudioManager.GetInstance().Replay();
                }
                else
                {
                    AudioProcessor.instance.ResetTapPlayIndex();
                    AudioManager.GetInstance().PlayCurrentAudio(startTime, endTime);
                }
                bEnablePause = true;
                CheckPauseIcon();
            }
        }

        /// <summary>
        /// Only acts while playing and not recording. The offset field stays read-only while
        /// paused.
        /// </summary>
        public void Pause()
        {
            if (!recordTap && isPlaying)
            {
                offsetInputField.readOnly = true;
                AudioManager.GetInstance().Pause();
                bEnablePause = false;
                isPaused = true;
                CheckPauseIcon();
            }
        }

        /// <summary>
        /// Ignored while recording. Stopping unlocks the offset field again.
        /// </summary>
        public void Stop()
        {
            if (recordTap == false)
            {
                isPaused = false;
                offsetInputField.readOnly = false;
                StopPlay();
                bEnablePause = false;
                CheckPauseIcon();
            }
        }

        /// <summary>
        /// Shared reset for Stop and StopRecordingTaps: clears the flags, stops the audio and
        /// resets the labels and the slider.
        /// </summary>
        private void StopPlay()
        {
            isPaused = false;
            isPlaying = false;
            AudioManager.GetInstance().StopPlay();

            currentTimeLable.text = "00:00";
            totalTimeLable.text = UtilTime.MusicLengthBySecond(AudioManager.GetInstance().GetLoadedAudioLength());
            slider.value = 0;
        }

        void CheckPauseIcon()
        {
            if (bEnablePause)
            {
                playImage.sprite = pausePlaySprite;
            }
            else
            {
                playImage.sprite = startPlaySprite;
            }
        }

        /// <summary>
        /// Starts tap recording and plays the saved window. bEnablePause is left unchanged, so the
        /// play button falls through to Play, which does nothing while recording.
        /// </summary>
        private void RecordTaps()
        {
            AudioProcessor.instance.StartRecordTap();
            AudioManager.GetInstance().PlayCurrentAudio(startTime, endTime);
            isPlaying = true;
            isPaused = false;
            offsetInputField.readOnly = true;
            tapRecordImage.sprite = stopRecordSprite;
        }
        /// <summary>
        /// Also called by Close and by Update at the end of the audio, even when recording was off.
        /// It restores both start sprites.
        /// </summary>
        private void StopRecordingTaps()
        {
            AudioProcessor.instance.StopRecordTap();
            StopPlay();
            bEnablePause = false;
            offsetInputField.readOnly = false;
            tapRecordImage.sprite = startRecordSprite;
            playImage.sprite = startPlaySprite;
        }

        public void OnRecordTapClick()
        {
            // The flag flips first, so RecordTaps and StopRecordingTaps run with the new state.
            recordTap = !recordTap;
            if (recordTap)
            {
                RecordTaps();
            }
            else
            {
                StopRecordingTaps();
            }
        }

        /// <summary>
        /// Stops any recording and playback, hides the panel, then sends the event
        /// "start_edit_music".
        /// </summary>
        public void Close()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            StopRecordingTaps();
            gameObject.SetActive(false);
            _uiEventCenter.DispatchEvent(new MusicEditEvent("start_edit_music"));
        }

        /// <summary>
        /// Confirmation prompt for clearing taps. OnEnable hides it each time the panel is shown.
        /// </summary>
        public GameObject TipObj;

        public void ShowClearTaps()
        {
            TipObj.SetActive(true);
        }

        public void ConfirmClearTaps()
        {
            // Clears the taps, then hides the prompt whether or not the clear was allowed.
            ClearTaps();
            CancelClearTaps();
        }

        public void CancelClearTaps()
        {
            TipObj.SetActive(false);
        }

        public void ClearTaps()
        {
            // Refused while recording. Otherwise it empties the taps, rewinds the playback index,
            // blanks the offset field and removes the gizmo lines.
            if (!recordTap)
            {
                AudioProcessor.instance.ClearTaps();
                AudioProcessor.instance.ResetTapPlayIndex();
                offsetInputField.text = "";
                GameManager.GetInstance().GetApplication().AppStage.GetGizmos<StageAudioProcessorGizmos>().ClearLines();
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Reset at the start of each frame, so a red flash from a tap lasts only until the
            // next frame.
            tapAreaRectTransform.GetComponent<Image>().color = Color.white;
            if (isPlaying)
            {
                currentTimeLable.text = UtilTime.MusicLengthBySecond(AudioManager.GetInstance().GetCurrentAudioTime());
                totalTimeLable.text = UtilTime.MusicLengthBySecond(AudioManager.GetInstance().GetLoadedAudioLength());
                // Skipped while the handle is being dragged, so playback does not pull the handle
                // back under the pointer.
                if (shouldUpdateSliderValue)
                {
                    // The slider shows the fraction of the clip played: 30 s into a 120 s clip
                    // gives 0.25.
                    float sliderValue = AudioManager.GetInstance().GetCurrentAudioTime() / AudioManager.GetInstance().GetLoadedAudioLength();
                    slider.value = sliderValue;
                }
                if (recordTap == true)
                {
                    if (Input.GetMouseButtonDown(0))
                    {
                        // A tap counts only on the frame the button goes down and only inside the
                        // tap area.
                        bool isInRange = RectTransformUtility.RectangleContainsScreenPoint(tapAreaRectTransform, Input.mousePosition);
                        if (isInRange)
                        {
                            tapAreaRectTransform.GetComponent<Image>().color = Color.red;
                            AudioProcessor.instance.TapForBPM();
                        }
                    }
                }

                // Once the audio manager reports it is not playing, the panel returns to the
                // stopped state. recordTap is cleared before StopRecordingTaps so the flag matches
                // the restored UI.
                if (!AudioManager.GetInstance().IsPlaying())
                {
                    isPlaying = false;
                    bEnablePause = false;
                    CheckPauseIcon();
                    if (recordTap == true)
                    {
                        recordTap = false;
                        StopRecordingTaps();
                    }
                }
            }
        }

        /// <summary>
        /// False between OnHandleBeginDrag and OnHandleEndDrag.
        /// </summary>
        private bool shouldUpdateSliderValue = true;

        public void OnHandleBeginDrag()
        {
            shouldUpdateSliderValue = false;
        }

        /// <summary>
        /// Plays from the slider position to the end of the clip. Example: with a 120 s clip, 0.5
        /// plays from 60 s. A position within 0.01 s of the end starts 0.01 s earlier, so 1.0 plays
        /// from 119.99 s.
        /// </summary>
        public void OnHandleEndDrag()
        {
            float sliderPlayTime = slider.value * AudioManager.GetInstance().GetLoadedAudioLength();
            if (AudioManager.GetInstance().GetLoadedAudioLength() - sliderPlayTime <= 0.01f)
            {
                AudioManager.GetInstance().PlayCurrentAudio(sliderPlayTime - 0.01f, AudioManager.GetInstance().GetLoadedAudioLength());
            }
            else
            {
                AudioManager.GetInstance().PlayCurrentAudio(sliderPlayTime,AudioManager.GetInstance().GetLoadedAudioLength());
            }
            isPlaying = true;
            isPaused = false;
            bEnablePause = true;
            CheckPauseIcon();
            shouldUpdateSliderValue = true;
        }

        public void OnOffsetEditEnd()
        {
            // Only whole numbers are accepted. Text such as "12.5" or an empty field leaves the
            // offset unchanged.
            int offset;
            if (int.TryParse(offsetInputField.text, out offset))
            {
                AudioProcessor.instance.SetOffset(offset);
            }
        }
    }
}
