/*
 * Serializable, panel-editable settings for a custom block: color, a blink range and timing,
 * optional audio- and collision-driven blinking, and rotation direction, speed and angle. Clone
 * gives a field-by-field copy.
 */
using System;
using Script.Module.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectData
{
    [Serializable]
    public class CustomBlockData : EditObjectData, ICloneable, Script.Interfaces.IPanelEditableData
    {
        public bool enableBlink = false;
        public float blinkMinValue = 0;
        [Header("Parameters")]
        public Color color = Color.white;
        public float blinkMaxValue = 1;
        public float blinkDuration = 1;
        public float blinkDelay = 0;
        public float blinkStartOffset = 0;
        public bool enableAudioBlink = false;

        public bool enableCollideBlink = false;
        public float collideBlinkDuration = 1;
        public float collideXOffset = 0;

        //Rotate
        public bool enableRotate = false;
        public bool isRight = false;
        public float rotateSpeed = 0;
        public float angle;

        /// <summary>
        /// MemberwiseClone copies each field. All fields declared here are value types, so the
        /// clone's copies of them change independently of the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
