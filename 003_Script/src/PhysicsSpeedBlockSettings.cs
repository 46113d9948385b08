/*
 * Holds the speed level chosen for a speed block, as a Physics menu asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsSpeedBlockSettings", menuName = "Physics/PhysicsSpeedBlockSettings")]
public class PhysicsSpeedBlockSettings : ScriptableObject
{
    public SpeedLevel speedLevel;
}
