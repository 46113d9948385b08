/*
 * Movement settings for a platform: step mode, delay, speed, distance and a direction that
 * defaults to straight up, plus a box under Within Range. Editable platforms and stretchable walls
 * inherit all of these.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsPlatformSettings", menuName = "Physics/PhysicsPlatformSettings")]
public class PhysicsPlatformSettings : ScriptableObject
{
    public bool isStepMode;
    public float moveDelay;
    public float moveSpeed = 2f;
    public float moveDist = 2f;
    public Vector3 moveDirection = new Vector3(0f, 1f, 0f);

    [Header("Within Range")]
    public Vector3 size = new Vector3(3f, 3f, 1f);
    public Vector3 center = Vector3.zero;
}
