/*
 * Extends the platform movement settings with width and height ranges for a stretchable wall, 2 to
 * 4 wide and 2 to 5 high by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsStretchableWallSettings", menuName = "Physics/PhysicsStretchableWallSettings")]
public class PhysicsStretchableWallSettings : PhysicsPlatformSettings
{
    [Header("总格子数减1")]
    public int MinWidth = 2;
    public int MaxWidth = 4;

    public int MinHeight = 2;
    public int MaxHeight = 5;
}
