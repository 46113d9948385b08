/*
 * Serializable keyframe for a path animation: local position, angle, a duration that defaults to
 * one second, scale values and path points. A component holds it together with a timeline block
 * and a line collider.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationPathPoint
{
    public Vector2 localPosition;
    public float angle;
    public float duration=1f;
    public Vector3 scale;
    public int scaleX = 1;
    public int scaleY =1;
    public Vector3[] path;
}

public class AnimationHandlerComponent : MonoBehaviour
{
    public GameObject timelineBlock;

    public MeshCollider lineCollider;

    public AnimationPathPoint animationPathPoint = new AnimationPathPoint();
}
