/*
 * Stores tuning values for a beat block as a Physics menu asset, with a distance under the L1
 * header and a box size and center under L2.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsBeatBlockSettings", menuName = "Physics/PhysicsBeatBlockSettings")]
public class PhysicsBeatBlockSettings : ScriptableObject
{
    public float maxRadius = 2.5f;
    public float minRadius = 0.5f;

    [Header("L1")]
    public float withinDistance = 5f;

    [Header("L2")]
    public Vector3 size = new Vector3(3f, 3f, 1f);
    public Vector3 center = Vector3.zero;

    public float offset = 0.5f;

    public float perfectValue;

    public float goodValue;

    public float checkPointOffset;
}
