/*
 * Serializable data for one piece of a user-built block, split into transform, color, blink and
 * rotation parts. UgcBlock turns each piece into its own JSON string. On saving it copies position
 * and scale back from the GameObject, and on loading it maps zOrder to a depth through GetProperZ.
 */
using System;
using PhysicsProject;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic.UgcBlock
{
    [Serializable]
    public class TransformComponentData
    {
        public Vector2 localPosition;
        /// <summary>
        /// Only two components are saved; z scale is forced to 1 when the piece is rebuilt.
        /// </summary>
        public Vector2 scale;
        public float rotation;
        public int zOrder;
    }
    
    [Serializable]
    public class ColorComponentData
    {
        /// <summary>
        /// Any mode other than SingleColor makes UgcBlock start a color change when play begins.
        /// </summary>
        public ColorMode colorMode;
        public Color colorA = Color.white;
        public Color colorB = Color.white;
        public float brightnessA;
        public float brightnessB = 1;
    }

    [Serializable]
    public class BlinkComponentData
    {
        /// <summary>
        /// Character mode registers the piece with the player controller; Music and Screen group it
        /// with other pieces through shared blink keys.
        /// </summary>
        public BlinkMode blinkMode;
        public float blinkDuration = 1f;
        public float blinkDelay;
        public float blinkStartOffset;
        /// <summary>
        /// Defaults used for collision-driven blinking: 0.3 and a horizontal offset of -1.5.
        /// </summary>
        public float collideBlinkDuration = 0.3f;
        public float collideXOffset = -1.5f;
    }
    
    [Serializable]
    public class RotateComponentData
    {
        /// <summary>
        /// UgcBlock adds rotation from rotateSpeed alone when it is not approximately zero;
        /// enableRotate is not read there.
        /// </summary>
        public bool enableRotate;
        public float rotateSpeed;
    }

    [Serializable]
    public class BlockData
    {
        public string spriteName;
        public TransformComponentData transformComponentData = new TransformComponentData();
        public ColorComponentData colorComponentData = new ColorComponentData();
        public BlinkComponentData blinkComponentData = new BlinkComponentData();
        public RotateComponentData rotateComponentData = new RotateComponentData();
    }
}
