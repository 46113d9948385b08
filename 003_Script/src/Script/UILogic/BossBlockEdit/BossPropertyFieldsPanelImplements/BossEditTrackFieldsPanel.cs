/*
 * Edits the movement between two boss keyframes: the path drawn for the first frame and how long
 * that movement lasts. SetData binds the start frame's TrackData along with both frames, whose
 * names label the segment. Toggling the draw button raises DrawTrackEvent or QuitDrawEvent so
 * outside code can take over input, and a valid duration entry is stored on the start frame and
 * announced through InputDurationEvent.
 */
using System;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.BossBlockEdit.BossPropertyFieldsPanelImplements
{
    public class TrackData
    {
        public List<Vector2> PositionList = new List<Vector2>();

        /// <summary>
        /// Turns each 2D point into a 3D point with z = 0 and offsets it; for example, (1, 2) with
        /// relative (10, 0, 5) gives (11, 2, 5).
        /// </summary>
        public List<Vector3> GetRelativeList(Vector3 relative)
        {
            List<Vector3> po = new List<Vector3>(PositionList.Count);
            foreach(Vector2 i in PositionList)
            {
                po.Add((Vector3)i + relative);
            }
            return po;
        }
    }

    public class BossEditTrackFieldsPanel : BossEditFieldsPanelBase
    {
        public Toggle DrawBtn;
        public Button ClearBtn;
        public TrackData _data;
        public Text StartP;
        public Text EndP;
        public InputField InputDuration;

        public event Action DrawTrackEvent;
        public event Action QuitDrawEvent;
        public event Action ClearTrackEvent;
        public event Action<BossKeyFrame> InputDurationEvent;

        private BossKeyFrame _startFrame;
        private BossKeyFrame _nextFrame;

        private void Awake()
        {
            DrawBtn.onValueChanged.AddListener(OnDraw);
            ClearBtn.onClick.AddListener(OnClean);
            InputDuration.onEndEdit.AddListener(OnEndInput);
        }

        private void OnEndInput(string value)
        {

            try
            {
                // Rounds to one decimal, then clamps to 0.2–200: "3.46" becomes 3.5, and "0.04"
                // rounds to 0.0 and is clamped to 0.2. An unchanged value raises no event, and
                // text that cannot be parsed restores the stored duration.
                float duration = float.Parse(float.Parse(value).ToString("0.0"));
                duration = Mathf.Clamp(duration,0.2f,200);
                if (Math.Abs(duration-_startFrame.Duration) < float.Epsilon)
                {
                    return;
                }
                _startFrame.Duration = duration;
                InputDurationEvent?.Invoke(_startFrame);
            }
            catch (Exception e)
            {
                InputDuration.text = _startFrame.Duration.ToString();
            }
        }

        public void SetData(BossKeyFrame startFrame,BossKeyFrame nextFrame)
        {
            _data = startFrame.Track;
            _startFrame = startFrame;
            _nextFrame = nextFrame;
            UpdateView();
        }

        private void OnDraw(bool value)
        {
            if (value)
            {
                DrawTrackEvent?.Invoke();
            }
            else
            {
                QuitDrawEvent?.Invoke();
            }
            var drawStr = LocalizationManager.GetTranslation("boss_block_draw_track");
            var quitDraw = LocalizationManager.GetTranslation("boss_block_quit_draw_track");
            DrawBtn.GetComponentInChildren<Text>().text =value ? quitDraw : drawStr;
        }

        private void OnQuitDraw()
        {
        }

        private void OnClean()
        {
            // Clears the start frame's own list in place, because _data refers to that frame's
            // Track.
            _data.PositionList.Clear();
        }

        public override void UpdateView()
        {
            StartP.text = _startFrame.Name;
            EndP.text = _nextFrame.Name;
            InputDuration.text = _startFrame.Duration.ToString();
        }

        public override void ClearView()
        {
        }

        /// <summary>
        /// Setting isOn to false runs OnDraw if the toggle was on, which raises QuitDrawEvent and
        /// restores the label.
        /// </summary>
        public void QuitDraw()
        {
            DrawBtn.isOn = false;
        }
    }
}
