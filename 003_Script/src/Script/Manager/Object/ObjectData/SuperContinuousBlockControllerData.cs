/*
 * Panel-editable settings made of a source id and two matching groups of blink fields, one for the
 * border and one for the background. Each group has an enable flag, a first-colour flag, first and
 * second colours, a value range, a duration, a delay, a start offset and an audio-blink flag.
 */
namespace Script.Manager.Object.ObjectData
{
    using Script.Interfaces;
    using UnityEngine;

    public class SuperContinuousBlockControllerData : EditObjectData, IPanelEditableData
    {
        public int sourceId;
        public bool enableBorderBlink = true;
        public bool enableBgBlink = true;
        public bool borderEnableFirstColor = true;
        /// <summary>
        /// Colours start white, the value range at 0 to 1 and the duration at 1; delay and offset
        /// start at 0.
        /// </summary>
        public Color borderFirstColor = Color.white;
        public float borderBlinkValueMin = 0;
        public float borderBlinkValueMax = 1;
        public Color borderSecondColor = Color.white;
        public float borderBlinkDuration = 1;
        public float borderBlinkDelay;
        public float borderBlinkStartOffset;
        public bool borderEnableAudioBlink;
        public bool bgEnableFirstColor = true;
        public Color bgFirstColor = Color.white;
        public float bgBlinkValueMin = 0;
        public float bgBlinkValueMax = 1;
        public Color bgSecondColor = Color.white;
        public float bgBlinkDuration = 1;
        public float bgBlinkDelay;
        public float bgBlinkStartOffset;
        public bool bgEnableAudioBlink;
    }
}
