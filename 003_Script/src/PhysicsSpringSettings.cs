/*
 * Spring options: bigger, super and inverse toggles, and a bounce distance of 5 by default. Drum
 * values are also stored but hidden from the inspector.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsSpringSettings", menuName = "Physics/PhysicsSpringSettings")]
public class PhysicsSpringSettings : ScriptableObject
{
	public bool isBiggerSpring;
	public bool isSuperSpring;
	public bool isInverse;

	[Header("Drum")]
	[Range(0f, 89.99f), HideInInspector]
	public float zAxisRotation;

	[Range(0f, 100f), HideInInspector]
	public float xOffset;

	[Range(0f, 100f), HideInInspector]
	public float yOffset;

	[HideInInspector]
	public bool inverseHorizontal = false;

	public float bounceDist = 5f;
}
