/*
 * Declares small shared value types: enums that name colour channels, paging buttons,
 * animation-panel actions and audio bands, plus structs for blink settings and collision damage.
 */
using UnityEngine;

public enum ColorValues
{
    R,
    G,
    B,
    A,
    Hue,
    Saturation,
    Value
}

public enum ButtonTypes
{
    NotDefined,
    Previous,
    Next
}

//动画面板触发动作
public enum AnimationPanelActionType
{
    None,
    Animation,
    Shoot,
}

//音频数据
public enum AudioDetectType
{
    Master,
    Low,
    LowerMid,
    HigherMid,
    High
}

/// <summary>
/// Because this is a struct, assigning it copies every field, but material is a reference type, so
/// copies still share one Material.
/// </summary>
public struct BlinkCacheData
{
    public Color color;
    public bool enableAudioBlink;
    public float blinkMinValue;
    public float blinkMaxValue;
    public float blinkDuration;
    public float blinkDelay;
    public float blinkStartOffset;
    public Material material;

    public bool useSecondColor;
    public Color secondColor;
}

public struct CollisionData
{
    public float damagePower;
    public int teamID;
}
