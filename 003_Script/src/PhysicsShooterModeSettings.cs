/*
 * Settings for shooter mode: a box collider size and center, a separate speed for each of the four
 * directions (all 7 by default), and left and right margins of 1.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsShooterModeSettings", menuName = "Physics/Mode/PhysicsShooterModeSettings")]
public class PhysicsShooterModeSettings : ScriptableObject
{
    [Header("Collider")]
    public Vector2 boxColliderSize;
    public Vector2 boxColliderCenter;

    public float upSpeed = 7f;
    public float downSpeed = 7f;
    public float leftSpeed = 7f;
    public float rightSpeed = 7f;

    [Header("Margin")]
    public float marginLeft = 1f;
    public float marginRight = 1f;
}
