/*
 * Shake tuning: a power of 0.2, a span of 0.05 and 15 repetitions by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsShakeSettings", menuName = "Physics/PhysicsShakeSettings")]
public class PhysicsShakeSettings : ScriptableObject
{
    public float shakePower = 0.2f;
    public float shakeSpan = 0.05f;
    public int shakeTimes = 15;
}
