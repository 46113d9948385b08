/*
 * Camera tuning for free mode, listed first in the Physics/Mode menu. It covers x and y offsets, a
 * speed and span for a first phase, a jump acceleration, and smoothing factors and vertical bounds
 * for a green line and a red line.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsFreeModeSettings", menuName = "Physics/Mode/PhysicsFreeModeSettings", order = 0)]
public class PhysicsFreeModeSettings : ScriptableObject
{
    [Header("Camera Params")]
    public float xOffset;
    public float phaseOneSpeed = 5f;
    public float phaseOneSpan = 0.1f;
    public float jumpAcceleration = 120f;
    public float yOffset = 0.25f;

    [Header("Smothness")]
    public float xSmothness = 0.15f;
    public float greenlineSmothness = 0.05f;
    public float redlineSmothness = 0.03f;

    [Header("Boundary")]
    public float greenlineTopBoundary = 2.5f;
    public float greenlineBottomBoundary = -2.5f;

    public float redlineTopBoundary = 4.5f;
    public float redlineBottomBoundary = -4.5f;
}
