/*
 * Settings for a breakable stone; the slowdown rate is clamped to 0 to 1 only by the inspector
 * slider.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "PhysicsBreakableStoneSettings", menuName = "Physics/PhysicsBreakableStoneSettings")]
public class PhysicsBreakableStoneSettings : PhysicsSettingsBase
{
    [Range(0, 1)]
    public float slowdownRate = 1f;

    public float blockSpan;
}
