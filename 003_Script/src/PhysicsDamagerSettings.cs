/*
 * Holds one animation clip for a damager, as a Physics menu asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsDamagerSettings", menuName = "Physics/PhysicsDamagerSettings")]
public class PhysicsDamagerSettings : ScriptableObject
{
    public AnimationClip animationClip;
}
