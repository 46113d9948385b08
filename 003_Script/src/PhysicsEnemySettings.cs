/*
 * Settings for an enemy: an animation clip, an optional trigger box with a bounce distance, and a
 * start delay plus speed and spin ranges for its death animation.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsEnemySettings", menuName = "Physics/PhysicsEnemySettings")]
public class PhysicsEnemySettings : PhysicsSettingsBase
{
    public AnimationClip animationClip;

    [Header("Animation Trigger")]
    public bool useAnimationTrigger;
    public float bounceDist = 1f;
    public Vector3 animTriggerSize = new Vector3(3f, 3f, 1f);
    public Vector3 animTriggerCenter = Vector3.zero;

    [Header("Death Animation")]
    public float startDelay = 0.1f;
    public float minMovementSpeed = 1f;
    public float maxMovementSpeed = 2f;
    /// <summary>
    /// With both bounds at 720, the rotation speed range collapses to a single value unless it is
    /// changed in the inspector.
    /// </summary>
    public float minRotationSpeed = 720f;
    public float maxRotationSpeed = 720f;
}
