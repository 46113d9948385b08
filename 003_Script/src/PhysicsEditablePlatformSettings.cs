/*
 * Extends the platform movement settings with the width range for an editable platform, 2 to 4 by
 * default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsEditablePlatformSettings", menuName = "Physics/PhysicsEditablePlatformSettings")]
public class PhysicsEditablePlatformSettings : PhysicsPlatformSettings
{
    [Header("总格子数减1")]
    public int MinWidth = 2;
    public int MaxWidth = 4;
}
