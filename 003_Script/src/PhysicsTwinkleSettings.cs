/*
 * Animation settings chosen by audio detection type, with scale and color responses for both FFT
 * input and taps, toggles for each animation, and ease types.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsTwinkleSettings", menuName = "Physics/PhysicsTwinkleSettings")]
public class PhysicsTwinkleSettings : ScriptableObject
{
    public AudioDetectType audioDetectType;

    [Header("Scale Animation - FFT")]
    public float scaleBase = 1f;
    public float scaleFactor = 1f;

    /// <summary>
    /// Each Header labels only the field right after it, so this toggle and goEaseType appear under
    /// the FFT scale heading in the inspector.
    /// </summary>
    public bool enableColorAnimation;
    public GoEaseType goEaseType;
    [Header("Color Animation - FFT")]
    [Range(0, 1)]
    public float colorAnimMinValue;
    public GoEaseType colorAnimGoEaseType;
    public float randomScaleBase;

    public bool enableScaleAnimation = true;
    [Header("Scale Animation - Tap")]
    public float animationMaxScale = 2f;
    public float twinkleSpan = 0.1f;


    /// <summary>
    /// The maximum ranges from 0 to 2, while the matching minimum is limited to 0 to 1.
    /// </summary>
    [Range(0, 2)]
    public float colorAnimMaxValue = 1f;
    [Header("Color Animation - Tap")]
    public float colorAnimTwinkleSpan = 0.1f;
}
