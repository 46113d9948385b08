/*
 * Draws a strip of bars with two drag handles that pick a start and end time inside the loaded
 * clip. Init and Reflash measure the usable width, set the handle ranges, copy the saved times
 * into working fields and request an audio load. The AudioLoadedEvent handler then derives pixels
 * per second, sets the minimum handle gap, places the handles and starts playback. Dragging
 * updates the working times and replays the chosen section, and SaveInfo copies them back into the
 * shared AudioSavedInfo. Each frame the bars are recoloured against the handles and the playback
 * position.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.UILogic.Common;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.UI;
using UgcCore.Enums;

namespace Script.UILogic.MusicEdit
{
    public class MusicTrack : MonoBehaviour
    {
        public Image TrackItem;
        /// <summary>
        /// Filled in Start with one bar per _distance step and read by UpdateTrackColor every
        /// frame.
        /// </summary>
        List<Image> ItemList;
        public Material PlayedColor;
        public Material UnPlayedColor;
        public Material UnUsedColor;
        public RectTransform Container;

        /// <summary>
        /// Step between bar starts, Gap + Width, which is 7 px with the defaults.
        /// </summary>
        private float _distance;
        /// <summary>
        /// Rect width minus a 15 px margin on each side, so handle and bar x positions run from 15
        /// to 15 + _totalWidth.
        /// </summary>
        private float _totalWidth;
        private int _count;

        public Text DescLabel;
        public StartDragBar BarStartDrag;
        public EndDragBar BarEndDrag;

        public float MinHeight = 40f;
        public float MaxHeight = 70f;
        public float Gap = 2f;
        public float Width = 5f;

        /// <summary>
        /// Minimum selection length in seconds, turned into a pixel gap between the handles once
        /// the clip length is known.
        /// </summary>
        public uint MinTime = 30;


        /// <summary>
        /// Working start and end times in seconds; they only reach audioSavedInfo through SaveInfo.
        /// </summary>
        float tempStartPostion;
        float tempEndPostion;

        public Text MusicNameText;

        /// <summary>
        /// Zero until OnAudioLoaded runs; every time-to-pixel and pixel-to-time conversion depends
        /// on it.
        /// </summary>
        float PixelsPerSecond;

        AudioSavedInfo audioSavedInfo;

        /// <summary>
        /// Prevents OnAudioLoaded from being added to the audio manager event more than once.
        /// </summary>
        bool isAddAudioEvent;

        /// <summary>
        /// Passed to PlayCurrentAudio: false after Init, true after Reflash, and cleared again by
        /// OnConfirmMusic.
        /// </summary>
        bool isLoop;
        /// <summary>
        /// Both handles refresh colours and the duration label while dragging, each handle's drag
        /// end recomputes only its own time, and only the end handle stops playback when its drag
        /// starts.
        /// </summary>
        void Awake()
        {
            BarStartDrag.ProcessDragEvent += OnDragProcess;
            BarEndDrag.ProcessDragEvent += OnDragProcess;

            BarStartDrag.DragEndEvent += OnStartDragEnd;

            BarEndDrag.DragStartEvent += OnDragStart;
            BarEndDrag.DragEndEvent += OnEndDragEnd;

        }

        /// <summary>
        /// Example: a 630 px wide rect gives _totalWidth 600 and handle range 15 to 615. SaveInfo
        /// later writes into the level's own AudioSavedInfo object read here.
        /// </summary>
        public void Init()
        {

            TrackItem.gameObject.SetActive(false);
            _distance = Gap + Width;

            RectTransform rect = this.GetComponent<RectTransform>();

            _totalWidth = rect.rect.width - 30f;

            _count = Mathf.CeilToInt(_totalWidth / _distance);
            BarStartDrag.SetRange(15f, 15 + _totalWidth);
            BarEndDrag.SetRange(15f, 15 + _totalWidth);
            audioSavedInfo = LevelManager.GetInstance().GetCurrentLevelInfo().AudioSavedInfoData;
            tempStartPostion = audioSavedInfo.StartTime;
            tempEndPostion = audioSavedInfo.EndTime;

            // The subscription is made before LoadAudio, so the handler is already attached when
            // the load reports completion.
            AddOnAudioLoadEvent();
            isLoop = false;
            LoadMusic(audioSavedInfo);
        }

        /// <summary>
        /// Turns off the looping that a Reflash preview turned on.
        /// </summary>
        public void OnConfirmMusic()
        {
            AudioManager.GetInstance().SetLooping(false);
            isLoop = false;
        }

        void AddOnAudioLoadEvent()
        {
            if(isAddAudioEvent)
            {
                return;
            }
            isAddAudioEvent = true;
            AudioManager.GetInstance().AudioLoadedEvent += OnAudioLoaded;
        }

        void DeleteOnAudioLoadEvent()
        {
            if(!isAddAudioEvent)
            {
                return;
            }
            isAddAudioEvent = false;
            AudioManager.GetInstance().AudioLoadedEvent -= OnAudioLoaded;
        }

        public void OnReset()
        {
            Init();
        }

        void OnDisable()
        {
            DeleteOnAudioLoadEvent();
        }
        /// <summary>
        /// Same measuring as Init but for a given info, such as a list item being previewed, with
        /// looping on.
        /// </summary>
        public void Reflash(AudioSavedInfo _audioSavedInfo)
        {
            AddOnAudioLoadEvent();
            TrackItem.gameObject.SetActive(false);
            _distance = Gap + Width;

            RectTransform rect = this.GetComponent<RectTransform>();

            _totalWidth = rect.rect.width - 30f;

            _count = Mathf.CeilToInt(_totalWidth / _distance);

            BarStartDrag.SetRange(15f, 15 + _totalWidth);
            BarEndDrag.SetRange(15f, 15 + _totalWidth);
            audioSavedInfo = _audioSavedInfo;
            
            tempStartPostion = audioSavedInfo.StartTime;
            tempEndPostion = audioSavedInfo.EndTime;
            isLoop = true;
            LoadMusic(audioSavedInfo);
        }

        void OnAudioLoaded(string audioName)
        {
            // The handler removes itself, so later loads do not reposition the handles until Init
            // or Reflash subscribes again.
            DeleteOnAudioLoadEvent();
            // Pixels per second, e.g. 600 px over a 120 s clip is 5 px per second.
            PixelsPerSecond = _totalWidth / AudioManager.GetInstance().GetLoadedAudioLength();
            // At 5 px per second and MinTime 30, the handles are kept at least 150 px apart.
            BarStartDrag.SetSpace(PixelsPerSecond * MinTime);
            BarEndDrag.Space = PixelsPerSecond * MinTime;

            BarStartDrag.TimePerDis = PixelsPerSecond;
            BarEndDrag.TimePerDis = PixelsPerSecond;

            UpdateDesc();
            RePlayMusic();

            BarStartDrag.UpdateView();
            BarEndDrag.UpdateView();

            InitDragPosition();
            // Called again because the earlier call used the handle positions from before
            // InitDragPosition moved them.
            UpdateDesc();
        }

        void LoadMusic(AudioSavedInfo info)
        {
            AudioManager.GetInstance().LoadAudio(info);
            
            // Only the file name, without folder or extension, is shown.
            MusicNameText.text = Path.GetFileNameWithoutExtension(info.Name);
        }
        private void OnDragStart()
        {
            AudioManager.GetInstance().StopPlay();
        }

        public void SaveInfo()
        {
            audioSavedInfo.StartTime = tempStartPostion;
            audioSavedInfo.EndTime = tempEndPostion;
        }
        
        void RePlayMusic()
        {
            AudioManager.GetInstance().PlayCurrentAudio(tempStartPostion, tempEndPostion,isLoop);
        }

        /// <summary>
        /// Used when the panel closes without confirming; only the start handle goes back to the
        /// saved time.
        /// </summary>
        public void RestStartBarPostion()
        {
            tempStartPostion = audioSavedInfo.StartTime;
            BarStartDrag.SetPosition(tempStartPostion * PixelsPerSecond + 15f);
        }
        /// <summary>
        /// A saved EndTime of 0 means the whole clip and is replaced in audioSavedInfo by the
        /// loaded length. Example: start 10 s at 5 px/s puts the handle at 15 + 50 = 65.
        /// </summary>
        public void InitDragPosition()
        {
            tempStartPostion = audioSavedInfo.StartTime;
            BarStartDrag.SetPosition(tempStartPostion * PixelsPerSecond + 15f);

            if(audioSavedInfo.EndTime == 0)
            {
                audioSavedInfo.EndTime = AudioManager.GetInstance().GetLoadedAudioLength();
            }
            tempEndPostion = audioSavedInfo.EndTime;
            BarEndDrag.SetPosition(tempEndPostion * PixelsPerSecond + 15f);
        }

        void CaculateStartTime()
        {
            // Inverse of the position mapping: x = 15 + seconds * PixelsPerSecond.
            tempStartPostion = (BarStartDrag.GetPosition() - 15f) / PixelsPerSecond;
        }

        void CaculateEndTime()
        {
            tempEndPostion = (BarEndDrag.GetPosition() - 15f) / PixelsPerSecond;
        }

        void CaculateTime()
        {
            CaculateStartTime();
            CaculateEndTime();
        }

        void OnStartDragEnd()
        {
            CaculateStartTime();
            RePlayMusic();
        }
        void OnEndDragEnd()
        {
            CaculateEndTime();
            RePlayMusic();
        }
        /// <summary>
        /// Example: handles at 65 and 365 at 5 px/s give 60 s, floored to whole seconds before
        /// formatting.
        /// </summary>
        void UpdateDesc()
        {
            float num = (BarEndDrag.GetPosition() - BarStartDrag.GetPosition()) / PixelsPerSecond;
            num = Mathf.Floor(num);
            DescLabel.text = TimeUtil.GetMinuteTimeFormat((int)num);
        }

        void OnDragProcess()
        {
            UpdateTrackColor();
            UpdateDesc();
        }

        /// <summary>
        /// Bars outside the handles get UnUsedColor. Inside them, a bar counts as played when its
        /// offset from 15 is below playback time times PixelsPerSecond; at 5 px/s and 20 s, bars
        /// left of x = 115 are played.
        /// </summary>
        void UpdateTrackColor()
        {
            foreach (Image image in ItemList)
            {
                float pos = image.rectTransform.anchoredPosition.x;
                if (pos < BarStartDrag.GetPosition() || pos > BarEndDrag.GetPosition())
                {
                    image.material = UnUsedColor;
                }
                else
                {
                    if((pos - 15f) < AudioManager.GetInstance().GetCurrentAudioTime() * PixelsPerSecond)
                    {
                        image.material = PlayedColor;
                    }
                    else
                    {
                        image.material = UnPlayedColor;
                    }
                }
            }
        }

        /// <summary>
        /// Expects _distance and _totalWidth to be set already by Init or Reflash. With 600 and 7,
        /// i runs from 0 to 85, so 86 bars are made, the last at x = 610.
        /// </summary>
        void Start()
        {
            ItemList = new List<Image>();
            for (int i = 0; i * _distance <= _totalWidth; i++)
            {
                Image item = Instantiate<Image>(TrackItem);
                item.gameObject.SetActive(true);
                item.material = UnPlayedColor;
                item.name = i.ToString();
                // Bar heights are random between MinHeight and MaxHeight and are not taken from
                // the audio data.
                item.rectTransform.sizeDelta = new Vector2(TrackItem.rectTransform.sizeDelta.x, UnityEngine.Random.Range(MinHeight, MaxHeight));
                item.rectTransform.anchoredPosition = new Vector2(15f + i * _distance,
                    TrackItem.rectTransform.anchoredPosition.y);
                // worldPositionStays is false so the anchoredPosition just set stays relative to
                // Container.
                item.transform.SetParent(Container, false);
                item.rectTransform.ForceUpdateRectTransforms();
                ItemList.Add(item);
            }
        }

        void Update()
        {
            UpdateTrackColor();
        }

        public void StopPlay()
        {
            AudioManager.GetInstance().StopPlay();
        }
    }
}
