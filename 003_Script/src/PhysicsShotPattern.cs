/*
 * Defines one shot pattern: a mode, bullet and hit effect prefabs, bullet speed, the delay between
 * bullets, a start angle, and whether bullets inherit velocity, which is on by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsShotPattern", menuName = "Physics/PhysicsShotPattern")]
public class PhysicsShotPattern : ScriptableObject
{
    public ShotMode mode;

    [Header("Bullet Params")]
    public GameObject bulletPrefab;
    public GameObject hitEffect;
    public float bulletSpeed;
    public float bulletBetweenDelay;

    [Range(0f, 360f)]
    public float startAngle;

    public bool inheritVelocity = true;
}
