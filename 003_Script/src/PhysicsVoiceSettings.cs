/*
 * Holds a single integer index for a voice, as a Physics menu asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsVoiceSettings", menuName = "Physics/PhysicsVoiceSettings")]
public class PhysicsVoiceSettings : ScriptableObject
{
    public int index;
}
