/*
 * Adds jump tuning to the twinkle animation settings: jump power, an interval between jumps, and
 * an optional destroy after a delay that defaults to 0.2.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsJumpPointSettings", menuName = "Physics/PhysicsJumpPointSettings")]
public class PhysicsJumpPointSettings : PhysicsTwinkleSettings
{
    public bool shouldDestory;

    [Header("Jump Params")]
    public float jumpPower = 10f;
    public float destoryAfterSeconds = 0.2f;
    public float jumpInterval = 0.2f;
}
