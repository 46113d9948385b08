/*
 * Adds a list of gun names for a gun shooter to the base gun settings and team id.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsGunShooterSettings", menuName = "Physics/PhysicsGunShooterSettings")]
public class PhysicsGunShooterSettings : PhysicsSettingsBase
{
    public string[] gunNames;
}
