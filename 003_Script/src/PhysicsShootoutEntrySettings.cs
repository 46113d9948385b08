/*
 * Holds gun names for a shootout entry, along with a gun settings asset under the New Param
 * header.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsShootoutEntrySettings", menuName = "Physics/PhysicsShootoutEntrySettings")]
public class PhysicsShootoutEntrySettings : ScriptableObject
{
    public string[] gunNames;

    [Header("New Param")]
    public PhysicsGunSettings gunSetting;
}
