/*
 * Desktop version of the audio panel; OnInited wires its buttons, slider and offset field. OnShow
 * resets the state and caches the clip length and the saved start and end times. OnHide redraws
 * the gizmo lines, unsubscribes, stops recording and playback, and sends the event
 * "start_edit_music". While playing, Update refreshes the labels and the slider, accepts the B key
 * as a tap during recording, and resets once the audio ends. Clearing lines first asks for
 * confirmation in an alert, and the clear itself runs in OnConfirm.
 */
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Module.Stage.Gizmos;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Util;

namespace PhysicsProject.Scripts
{
    public class PCAudioControllerPanel : CommonPanel
    {
        public RectTransform tapAreaRectTransform;
        public Text currentTimeLable;
        public Text totalTimeLable;

        public InputField offsetInputField;
        public Image tapRecordImage;
        public Sprite stopRecordSprite;
        public Image playImage;
        public Sprite pausePlaySprite;
        private Sprite startPlaySprite;

        private bool recordTap = false;
        private bool isPlaying = false;
        private bool isPaused = false;

        public Button recordBtn;
        public Button playBtn;
        public Button stopBtn;
        public Button clearLineBtn;
        public Button recordLineBtn;
        public Button closeBtn;
        public XSlider slider;

        /// <summary>
        /// Set in OnShow. If the audio changes while the panel is open, these values stay the same
        /// until it is shown again.
        /// </summary>
        private float audioLength;
        private float startTime;
        private float endTime;
        /// <summary>
        /// Fetched in OnShow. The record button's label switches between the start and stop record
        /// terms.
        /// </summary>
        private UText recordText;
        /// <summary>
        /// Tint for the play and stop buttons while they are disabled during recording.
        /// </summary>
        public Color diableColor = Color.white;

        protected override void OnInited()
        {
            base.OnInited();
            recordBtn.onClick.AddListener(OnRecordTapClick);
            playBtn.onClick.AddListener(OnPlay);
            stopBtn.onClick.AddListener(OnStop);
            clearLineBtn.onClick.AddListener(OnClearLine);
            recordLineBtn.onClick.AddListener(OnRecordLine);
            closeBtn.onClick.AddListener(OnClose);
            slider.onPointerDown.AddListener(OnPointerSidlerDown);
            slider.onPointerUp.AddListener(OnPointerSliderUp);

            offsetInputField.onEndEdit.AddListener(OnOffsetEditEnd);
            startPlaySprite = playBtn.GetComponent<Image>().sprite;
        }

        /// <summary>
        /// Only a press made during normal playback suspends the slider updates.
        /// </summary>
        private void OnPointerSidlerDown(PointerEventData arg0)
        {
            if (recordTap || isPaused || !isPlaying)
                return;

            shouldUpdateSliderValue = false;
        }

        /// <summary>
        /// Converts the slider fraction to seconds. Example: 0.5 of a 200 s clip seeks to 100 s. A
        /// position within 0.01 s of the end stops playback instead of seeking.
        /// </summary>
        private void SeekToAuido()
        {
            var seekTime = slider.value * AudioManager.GetInstance().GetLoadedAudioLength();
            if (AudioManager.GetInstance().GetLoadedAudioLength() - seekTime < 0.01f)
            {
                StopPlay();
                return;
            }

            AudioManager.GetInstance().PlayCurrentAudio(seekTime, 0);
        }

        private void OnPointerSliderUp(PointerEventData arg0)
        {
            // Uses the same guard as the press handler. The seek happens before slider updates
            // resume, so the next Update reads the new time.
            if (recordTap || isPaused || !isPlaying)
                return;

            SeekToAuido();

            shouldUpdateSliderValue = true;
        }

        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            Hide();
        }

        /// <summary>
        /// Records a tap only while recording is on, and flashes the tap area red.
        /// </summary>
        private void OnRecordLine()
        {
            if (recordTap)
            {
                tapAreaRectTransform.GetComponent<Image>().color = Color.red;
                AudioProcessor.instance.TapForBPM();
            }
        }

        private void OnClearLine()
        {
            // Opens an OK/Cancel alert. The clear itself runs in OnConfirm.
            Alert.ShowWithKey("guide_line_confirm_delete_line", AlertShowType.OK_Cancel, null, OnConfirm);
        }

        private void OnStop()
        {
            // Ignored while recording. The stop button is also disabled then through
            // ChangeImage(false).
            if (recordTap == false)
            {
                isPaused = false;
                StopPlay();
            }
        }

        private void OnPlay()
        {
            CheckPlay();
        }

        protected override void OnShow()
        {
            base.OnShow();
            // An offset within 0.0001 of zero is shown as an empty field.
            if (Mathf.Abs(AudioProcessor.instance.GetOffset()) <= 0.0001f)
            {
                offsetInputField.text = "";
            }
            else
            {
                offsetInputField.text = AudioProcessor.instance.GetOffset().ToString();
            }

            gameObject.transform.SetAsLastSibling();
            AudioProcessor.instance.onTapBeats += OnTapBeats;
            recordTap = false;
            slider.value = 0;
            isPlaying = false;
            playImage.sprite = startPlaySprite;
            // The slider and the record-line button stay disabled until playback or recording
            // starts.
            slider.interactable = false;
            recordLineBtn.interactable = false;
            offsetInputField.readOnly = false;
            audioLength = AudioManager.GetInstance().GetLoadedAudioLength();
            totalTimeLable.text = UtilTime.MusicLengthBySecond(audioLength);
            startTime = LevelManager.GetInstance().GetCurrentLevelInfo().AudioSavedInfoData.StartTime;
            endTime = LevelManager.GetInstance().GetCurrentLevelInfo().AudioSavedInfoData.EndTime;
            shouldUpdateSliderValue = true;
            currentTimeLable.text = "00:00";
            recordText = recordBtn.GetComponentInChildren<UText>();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // StopRecordingTaps runs even when recording was off, so hiding the panel always stops
            // playback and resets the controls.
            GameManager.GetInstance().GetApplication().AppStage.GetGizmos<StageAudioProcessorGizmos>().DrawLines();
            AudioProcessor.instance.onTapBeats -= OnTapBeats;
            StopRecordingTaps();
            _uiEventCenter.DispatchEvent(new MusicEditEvent("start_edit_music"));
        }
        private void OnTapBeats()
        {
            if (!recordTap)
            {
                tapAreaRectTransform.GetComponent<Image>().color = Color.red;
            }
        }

        /// <summary>
        /// Three cases: when not playing, play from the start; when playing and paused, resume;
        /// when playing, pause.
        /// </summary>
        public void CheckPlay()
        {
            if (isPlaying)
            {
                if (isPaused)
                {
                    Replay();
                }
                else
                {
                    Pause();
                }
            }
            else
            {
                Play();
            }
        }

        private void Play()
        {
            offsetInputField.readOnly = true;
            isPlaying = true;
            // Rewinds the tap playback index before playing the saved window from startTime to
            // endTime.
            AudioProcessor.instance.ResetTapPlayIndex();
            AudioManager.GetInstance().PlayCurrentAudio(startTime, endTime);
            isPaused = false;
            playImage.sprite = pausePlaySprite;
            slider.interactable = true;
        }

        private void Replay()
        {
            isPaused = false;
            AudioManager.GetInstance().Replay();
            slider.interactable = true;
            playImage.sprite = pausePlaySprite;
        }

        private void Pause()
        {
            offsetInputField.readOnly = true;
            AudioManager.GetInstance().Pause();
            isPaused = true;
            playImage.sprite = startPlaySprite;
            // The slider is disabled while paused, which matches the guards in the pointer
            // handlers.
            slider.interactable = false;
        }

        /// <summary>
        /// Shared reset: clears the flags, stops the audio, resets the labels and slider, disables
        /// the slider and unlocks the offset field.
        /// </summary>
        private void StopPlay()
        {
            isPaused = false;
            isPlaying = false;
            AudioManager.GetInstance().StopPlay();

            currentTimeLable.text = "00:00";
            totalTimeLable.text = UtilTime.MusicLengthBySecond(audioLength);
            slider.value = 0;
            playImage.sprite = startPlaySprite;
            slider.interactable = false;
            offsetInputField.readOnly = false;
        }

        /// <summary>
        /// Starts recording and plays the saved window. It disables play, stop and the slider, and
        /// enables the record-line button, which also enables the B key.
        /// </summary>
        private void RecordTaps()
        {
            AudioProcessor.instance.StartRecordTap();
            AudioManager.GetInstance().PlayCurrentAudio(startTime, endTime);
            isPlaying = true;
            isPaused = false;
            offsetInputField.readOnly = true;
            recordText.SetTerm("guide_line_stop_record");
            ChangeImage(false);
            slider.interactable = false;
            recordLineBtn.interactable = true;
        }

        /// <summary>
        /// Sets the tint and interactable state of both the play and stop buttons together.
        /// </summary>
        private void ChangeImage(bool isEable)
        {
            if (isEable)
            {
                playBtn.GetComponent<Image>().color = Color.white;
                stopBtn.GetComponent<Image>().color = Color.white;
            }
            else
            {
                playBtn.GetComponent<Image>().color = diableColor;
                stopBtn.GetComponent<Image>().color = diableColor;
}
            playBtn.interactable = isEable;
            stopBtn.interactable = isEable;
        }
        private void StopRecordingTaps()
        {
            AudioProcessor.instance.StopRecordTap();
            StopPlay();
            recordText.SetTerm("guide_line_start_record");
            ChangeImage(true);
            // Set after StopPlay has disabled the slider, so the slider ends up interactable.
            slider.interactable = true;
            recordLineBtn.interactable = false;
        }

        public void OnRecordTapClick()
        {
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

        private void OnConfirm(AlertCloseType obj)
        {
            // Ends recording first, as ClearTaps is refused while recording is on.
            if (obj != AlertCloseType.OK) return;
            if (recordTap)
            {
                // This flips recordTap to false and runs StopRecordingTaps, which also stops
                // playback, so the isPlaying check below then finds it false.
                OnRecordTapClick();
            }
            ClearTaps();
            if (isPlaying)
            {
                StopPlay();
            }
        }

        public void ClearTaps()
        {
            if (!recordTap)
            {
                // Also resets the offset to 0, which matches the empty offset field.
                AudioProcessor.instance.SetOffset(0);
                AudioProcessor.instance.ClearTaps();
                AudioProcessor.instance.ResetTapPlayIndex();
                offsetInputField.text = "";
                _gameApplication.AppStage
                    .GetGizmos<StageAudioProcessorGizmos>()
                    .ClearLines();
            }
        }

        /// <summary>
        /// Updated by Unity's OnApplicationPause. While it is true, Update does nothing.
        /// </summary>
        private bool isGamePause = false;
        private void OnApplicationPause(bool pause)
        {
            isGamePause = pause;
        }

        // Update is called once per frame
        void Update()
        {
            if (isGamePause)
            {
                return;
            }
            // Reset each frame, so a red flash lasts only until the next Update.
            tapAreaRectTransform.GetComponent<Image>().color = Color.white;
            if (isPlaying)
            {
                currentTimeLable.text = UtilTime.MusicLengthBySecond(AudioManager.GetInstance().GetCurrentAudioTime());
                totalTimeLable.text = UtilTime.MusicLengthBySecond(audioLength);
                if (shouldUpdateSliderValue)
                {
                    // Fraction of the clip played: 50 s of a 200 s clip gives 0.25.
                    float sliderValue = AudioManager.GetInstance().GetCurrentAudioTime() /
                                        audioLength;
                    slider.value = sliderValue;
                }

                // The B key works only while the record-line button is interactable, which means
                // only while recording.
                if (Input.GetKeyDown(KeyCode.B) && recordLineBtn.interactable)
                {
                    OnRecordLine();
                }

                // Checked only when not paused, so a paused clip is not treated as finished. At
                // the end, any recording stops and the panel returns to the stopped state.
                if (!AudioManager.GetInstance().IsPlaying() && !isPaused)
                {
                    isPlaying = false;
                    if (recordTap == true)
                    {
                        recordTap = false;
                        StopRecordingTaps();
                    }
                    StopPlay();
                }
            }
        }

        private bool shouldUpdateSliderValue = true;

        public void OnOffsetEditEnd(string text)
        {
            int offset;
            // Reads the field itself. Non-integer text is ignored. Values are clamped to ±10000
            // and written back to the field, so "25000" becomes 10000.
            if (int.TryParse(offsetInputField.text, out offset))
            {
                offset = Mathf.Clamp(offset, -10000, 10000);
                offsetInputField.text = offset.ToString();
                AudioProcessor.instance.SetOffset(offset);
            }
        }
    }
}
