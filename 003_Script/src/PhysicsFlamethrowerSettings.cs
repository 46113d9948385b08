/*
 * Tuning for a flamethrower: whether it fires only once, its span, interval and flame height, and
 * a box size and center under the Within Range header.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsFlamethrowerSettings", menuName = "Physics/PhysicsFlamethrowerSettings")]
public class PhysicsFlamethrowerSettings : ScriptableObject
{
    public bool fireOnlyOnce;

    public float span = 3f;

    public float interval = 1f;

    public float flameHeight = 2f;

    [Header("Within Range")]
    public Vector3 size = new Vector3(3f, 3f, 1f);
    public Vector3 center = Vector3.zero;
}
