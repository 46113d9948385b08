/*
 * Defines two empty marker attributes and the settings for a giant rock. The settings choose which
 * sides deal damage, whether physics is used, movement after a start delay, drag, and a box under
 * the Within Range header.
 */
using UnityEngine;

/// <summary>
/// It carries no data; it only tags a field so that a custom property drawer can match it.
/// </summary>
public class EnumFlagsAttribute : PropertyAttribute
{
}

public class DirectionAttribute : PropertyAttribute
{
}

[CreateAssetMenu(fileName = "PhysicsGiantRockSettings", menuName = "Physics/PhysicsGiantRockSettings")]
public class PhysicsGiantRockSettings : ScriptableObject
{
    [EnumFlags]
    public PhysicsDamageSide physicsDamageSide;

    [Header("Physics")]
    public bool usePhysics;

    [Header("Other")]
    public float startDelay;
    public float moveSpeed = 2f;
    public float moveDist = 2f;
    public Vector3 moveDirection = new Vector3(0f, 1f, 0f);
    public float drag = 2.5f;
    /// <summary>
    /// Hidden from the inspector, so the downward default stays unless code or serialized data
    /// changes it.
    /// </summary>
    [Direction, HideInInspector] public Vector3 gravityDirection = Vector3.down;

    [Header("Within Range")]
    public Vector3 size = new Vector3(3f, 3f, 1f);
    public Vector3 center = Vector3.zero;
}
