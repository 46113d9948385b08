/*
 * Drives one row of a music list: it shows a track's index, name and duration, and reports clicks,
 * confirm presses and favorite toggles to subscribers through its three events rather than acting
 * on them itself. SetData binds the data and resets the row through UpdateView and Stop. Play and
 * Stop switch the row between the highlighted and normal look. Play also scrolls long names and,
 * for non-remote audio, refreshes the edit panel and fills in missing lengths. Pointer enter and
 * exit show and close a credits tip for the row.
 */
using System;
using DG.Tweening;
using I2.Loc;
using Script.Config;
using Script.Events;
using Script.Manager.GameAudio;
using Script.UILogic.MusicEdit;
using Script.UILogic.Tips;
using UgcCore.EventCore;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.MusicSelect
{
    public class MusicItemBase : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Image PlayIcon;
        public Image MusicIcon;
        public Text IndexText;
        public Text NameText;
        public Text DurationText;
        public Button HotArea;
        public Button ConfirmBtn;
        public Toggle favoriteToggle;
        public Font normalFont;
        public Font selectedFont;

        /// <summary>
        /// SetIndex, SetFavorite and Play write Index, favorite and Duration back into this object,
        /// so the caller's data sees those changes.
        /// </summary>
        public IMusicItemData Data;

        public event Action<MusicItemBase> MusicPlayEvent;
        public event Action<MusicItemBase> MusicConfirmEvent;
        public event Action<MusicItemBase, bool> MusicFavoriteEvent;

        protected virtual void Awake()
        {
            HotArea.onClick.AddListener(OnItemClick);
            ConfirmBtn.onClick.AddListener(OnConfirm);

            // The toggle is optional; without one, favorite changes never raise
            // MusicFavoriteEvent.
            if (favoriteToggle)
            {
                favoriteToggle.onValueChanged.RemoveAllListeners();
                favoriteToggle.onValueChanged.AddListener(OnFavoriteToggle);
            }
        }

        protected virtual void OnDestroy()
        {
            // Dropping subscribers so the destroyed row no longer holds references to the list's
            // handlers.
            MusicPlayEvent = null;
            MusicConfirmEvent = null;
            MusicFavoriteEvent = null;
        }

        private void OnFavoriteToggle(bool isOn)
        {
            MusicFavoriteEvent?.Invoke(this, isOn);
        }

        private void OnItemClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            SetSelect();
        }

        public void SetSelect()
        {
            // Only raises the event; this method neither highlights the row nor starts playback.
            MusicPlayEvent?.Invoke(this);
        }

        private void OnConfirm()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            MusicConfirmEvent?.Invoke(this);
        }

        public void SetData(IMusicItemData data)
        {
            Data = data;
            UpdateView();
            // Stop both resets the look and calls AudioManager.StopPlay, so binding new data also
            // stops whatever is playing.
            Stop();
        }

        public virtual void UpdateView()
        {
            UpdateIndex();
            NameText.text = Data.Name;
            // The cast applies to Duration before the integer division, so 125400 becomes 125 and
            // the remainder is dropped.
            DurationText.text = TimeUtil.GetTimeFormat((int) Data.Duration / 1000);
            if (favoriteToggle)
            {
                // Listeners are detached while isOn is set so the programmatic change does not
                // reach OnFavoriteToggle and re-raise MusicFavoriteEvent.
                favoriteToggle.onValueChanged.RemoveAllListeners();
                favoriteToggle.isOn = Data.favorite;
                favoriteToggle.onValueChanged.AddListener(OnFavoriteToggle);
            }
        }

        public void SetFavorite(bool favorite)
        {
            Data.favorite = favorite;
            if (favoriteToggle)
            {
                // Same detach, set and reattach as UpdateView, so syncing from outside does not
                // echo back as a new favorite event.
                favoriteToggle.onValueChanged.RemoveAllListeners();
                favoriteToggle.isOn = Data.favorite;
                favoriteToggle.onValueChanged.AddListener(OnFavoriteToggle);
            }
        }

        protected virtual void StartMoveName()
        {
            // Kills any running scroll so restarting from x = 0 never stacks tweens.
            NameText.rectTransform.DOKill();
            NameText.rectTransform.anchoredPosition = Vector3.zero;
            // Only names wider than 583 scroll. Example: width 783 gives length 793, and the first
            // pass moves to -793 in 793/200 = 3.965 s. The text then restarts at x = 590 and loops
            // to -793 forever over 1383/200 = 6.915 s, keeping the same 200 units per second.
            if (NameText.rectTransform.sizeDelta.x > 583)
            {
                var length = NameText.rectTransform.sizeDelta.x + 10;
                NameText.rectTransform.DOAnchorPosX(-length, length/200).SetEase(Ease.Linear).OnComplete(() =>
                {
                    NameText.rectTransform.anchoredPosition = new Vector2(590, 0);
                    NameText.rectTransform.DOAnchorPosX(-length, (length + 590)/200).SetLoops(-1).SetEase(Ease.Linear);
                });
            }
        }

        protected virtual void StopMoveName()
        {
            NameText.rectTransform.DOKill();
            NameText.rectTransform.anchoredPosition = Vector3.zero;
        }

        public virtual void Play()
        {
            PlayIcon.gameObject.SetActive(true);
            MusicIcon.gameObject.SetActive(true);
            IndexText.gameObject.SetActive(false);
            var color = new Color(0.996093750000f, 0.835937500000f, 0.089843750000f);
            IndexText.color = color;
            NameText.color = color;
            DurationText.color = color;
            if (selectedFont)
            {
                IndexText.font = selectedFont;
                NameText.font = selectedFont;
                DurationText.font = selectedFont;
            }

            StartMoveName();
            ConfirmBtn.gameObject.SetActive(true);
            var info = AudioManager.GetInstance().GetAudioInfo(Data.AudioType, Data.Key);

            // Remote tracks skip this block, so their Duration and info length are not filled in
            // here.
            if (Data.AudioType != AudioFileInfoType.Remote)
            {
                UIEventDispatcher.GetInstance().GetMainUI<MusicEditPanel>().Reflash(info);
                if (Data.Duration == 0)
                {
                    // The float length is truncated before multiplying, so 3.7 becomes 3000 rather
                    // than 3700.
                    Data.Duration = (int) AudioManager.GetInstance().GetLoadedAudioLength() * 1000;
                }
    
                DurationText.text = TimeUtil.GetTimeFormat((int) Data.Duration / 1000);
                // GetAudioInfo may return null, in which case only Data.Duration is filled in.
                if (info != null)
                {
                    if (info.Length == 0)
                    {
                        info.Length = (int) AudioManager.GetInstance().GetLoadedAudioLength() * 1000;
                    }
                }
            }

        }

        public virtual void Stop()
        {
            PlayIcon.gameObject.SetActive(false);
            MusicIcon.gameObject.SetActive(false);
            IndexText.gameObject.SetActive(true);
            var color = Color.white;
            IndexText.color = color;
            NameText.color = color;
            StopMoveName();
            DurationText.color = color;
            if (normalFont)
            {
                IndexText.font = normalFont;
                NameText.font = normalFont;
                DurationText.font = normalFont;
            }

            ConfirmBtn.gameObject.SetActive(false);
            AudioManager.GetInstance().StopPlay();
        }

        public void SetIndex(int i)
        {
            Data.Index = i;
            UpdateIndex();
        }

        private void UpdateIndex()
        {
            // Pads to at least three digits: 7 shows as 007, while 1234 stays 1234.
            IndexText.text = Data.Index.ToString().PadLeft(3, '0');
        }

        /// <summary>
        /// A track with an entry in the credits table shows them while the pointer is over its row.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            var copyright = Script.Manager.Config.DataConfigManager.GetInstance().GetMusicCopyrightConfigData().GetData(Data.Path);
            if (copyright != null)
            {
                TipsMusic.Instance.Show(copyright, eventData.enterEventCamera, transform as RectTransform);
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Closes the tip even when OnPointerEnter showed none.
            TipsMusic.Instance.Close();
        }
    }
}
