/*
 * Component that stores a start point and an end point for a rope segment.
 */
using UnityEngine;

public class PhysicsItemRopeSegment : MonoBehaviour
{
    public Vector3 startPoint;
    public Vector3 endPoint;
}
