/*
 * Settings for a destructible wooden box: a span defaulting to 1 and an animation clip, on top of
 * the base gun settings and team id.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsDestructibleWoodenboxSettings", menuName = "Physics/PhysicsDestructibleWoodenboxSettings")]
public class PhysicsDestructibleWoodenboxSettings : PhysicsSettingsBase
{
	public float span = 1f;

	public AnimationClip animationClip;
}
