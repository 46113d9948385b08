/*
 * Base for settings that carry a gun setup and a team id; it has no menu entry, so only derived
 * types are created from the menu.
 */
using UnityEngine;

public class PhysicsSettingsBase : ScriptableObject
{
    public PhysicsGunSettings gunSettings;

    public int teamId;
}
