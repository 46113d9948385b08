/*
 * Shows one audio file as a row in a list and reports clicks on it. SetMusicItem fills in the
 * number, the name cut by UtilString.Substring with a limit of 30 and a "..." suffix, and the
 * formatted duration, or a placeholder name when the info is null. OnClick passes the row itself
 * to clickEvent, so the owner can read GetDetailInfo from it. SetPlayingIcon switches the text
 * colour and the icon for the playing row.
 */
using Script.Manager.GameAudio;
using System;
using UnityEngine;
using UnityEngine.UI;
using Util;
using UgcCore.Enums;

namespace Script.UI.MusicSelect
{
    public class MusicItem : MonoBehaviour
    {
        public Button button;
        public Action<MusicItem> clickEvent= null;
        public Text numTxt;
        public Text nameText;
        public Text lengthTxt;
        private AudioDetailInfo _audioDetailInfo ;
        /// <summary>
        /// Green marks rows that are not playing, and onSeleteColor, a gold tone, marks the playing
        /// row.
        /// </summary>
        private Color noSeleteColor = new Color(50f / 255.0f, 1, 50f / 255.0f, 1);
        private Color onSeleteColor = new Color(255f / 255.0f, 216f / 255.0f, 84f / 255.0f, 1);
        public GameObject playingIcon = null;
        public bool isAndroid = false;

        /// <summary>
        /// button and playingIcon must be assigned before Awake runs, and the icon starts hidden.
        /// </summary>
        private void Awake()
        {
            button.onClick.AddListener(OnClick);
            playingIcon.SetActive(false);
        }

        public void SetMusicItem(string num, AudioDetailInfo audioDetailInfo, bool _isAndroid = false)
        {
            isAndroid = _isAndroid;
            _audioDetailInfo = audioDetailInfo;
            numTxt.text = num;

            if (null != audioDetailInfo)
            {
                nameText.text = UtilString.Substring(_audioDetailInfo.GetNameWithoutExtension(), 30, "...");
                lengthTxt.text = ("时长  " + _audioDetailInfo.GetTimeFormatString());
            }
            else
            {
                // With null info only the name changes, so lengthTxt keeps whatever text it had
                // before.
                nameText.text = "音乐文件空";
            }
        }

        public void OnClick()
        {
            if(null != clickEvent)
            {
                clickEvent(this);
            }
        }

        public AudioDetailInfo GetDetailInfo()
        {
            return _audioDetailInfo;
        }

        /// <summary>
        /// Converts milliseconds to mm:ss using integer division: 125000 gives "02:05". Past 99
        /// minutes the minutes take more digits, so 6000000 gives "100:00".
        /// </summary>
        public static string formatTime(int time)
        {
            return (time / 1000 / 60).ToString("00") + ":" + (time / 1000 % 60).ToString("00");
        }

        public void SetPlayingIcon(bool bShow)
        {
            // The highlight colour and the icon always change together.
            if (bShow)
            {
                numTxt.color = onSeleteColor;
                nameText.color = onSeleteColor;
                lengthTxt.color = onSeleteColor;

            }
            else
            {
                numTxt.color = noSeleteColor;
                nameText.color = noSeleteColor;
                lengthTxt.color = noSeleteColor;
            }
            playingIcon.SetActive(bShow);
        }
    }
}
