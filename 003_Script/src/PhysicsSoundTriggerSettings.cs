/*
 * Sound trigger settings: a jump mode toggle, an audio clip, and a volume the inspector limits to
 * 0 to 1, with full volume by default.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsSoundTriggerSettings", menuName = "Physics/PhysicsSoundTriggerSettings")]
public class PhysicsSoundTriggerSettings : ScriptableObject
{
    public bool isJumpMode;
    public AudioClip audioClip;
    [Range(0, 1f)]
    public float volume = 1f;
}
