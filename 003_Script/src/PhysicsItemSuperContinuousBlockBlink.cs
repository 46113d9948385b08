using Script.Manager.Object.ObjectData;
using UnityEngine;

/// <summary>
/// Starts the blinks a SuperContinuousBlockController sets for one block kind, on the materials
/// all blocks of that kind share: the border blink on the border material, the background blink
/// on the "middle" material. They run as continuous-block blinks of PhysicsIndependentBlink.
/// </summary>
public class PhysicsItemSuperContinuousBlockBlink : PhysicsItemBase
{
    /// <summary>
    /// Any blinks already running for the kind are cleared first, so new settings replace them.
    /// With the first colour enabled the blink swings that colour's brightness between the min and
    /// max values; otherwise it goes from the first colour to the second.
    /// </summary>
    public void SetData(SuperContinuousBlockControllerData data, Material middleMaterial, Material borderMaterial)
    {
        PhysicsIndependentBlink.ClearContinuousBlockBlinks(data.sourceId);
        if (data.enableBorderBlink)
        {
            PhysicsIndependentBlink.Create(new BlinkCacheData
            {
                color = data.borderFirstColor,
                useSecondColor = !data.borderEnableFirstColor,
                secondColor = data.borderSecondColor,
                blinkMinValue = data.borderBlinkValueMin,
                blinkMaxValue = data.borderBlinkValueMax,
                blinkDuration = data.borderBlinkDuration,
                blinkDelay = data.borderBlinkDelay,
                blinkStartOffset = data.borderBlinkStartOffset,
                enableAudioBlink = data.borderEnableAudioBlink,
                material = borderMaterial,
            }, true).continuousBlockSourceId = data.sourceId;
        }

        if (data.enableBgBlink)
        {
            PhysicsIndependentBlink.Create(new BlinkCacheData
            {
                color = data.bgFirstColor,
                useSecondColor = !data.bgEnableFirstColor,
                secondColor = data.bgSecondColor,
                blinkMinValue = data.bgBlinkValueMin,
                blinkMaxValue = data.bgBlinkValueMax,
                blinkDuration = data.bgBlinkDuration,
                blinkDelay = data.bgBlinkDelay,
                blinkStartOffset = data.bgBlinkStartOffset,
                enableAudioBlink = data.bgEnableAudioBlink,
                material = middleMaterial,
            }, true).continuousBlockSourceId = data.sourceId;
        }
    }
}
