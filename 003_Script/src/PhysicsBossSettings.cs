/*
 * Describes a boss as an asset with an avatar, a team number that defaults to 2, a JSON text
 * block, and named entries that each pair an animation clip with gun settings.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PhysicsBossSettings", menuName = "Physics/PhysicsBossSettings")]
public class PhysicsBossSettings : ScriptableObject
{
    public Sprite avatar;

    public int TeamId = 2;
    public List<BossSettingItem> bossSettingItems;

    /// <summary>
    /// Shows the JSON in a ten-line text box in the inspector.
    /// </summary>
    [TextArea(10, 10)]
    public string configJson;
}

[System.Serializable]
public class BossSettingItem
{
    public string name;

    public AnimationClip animationClip;

    public PhysicsGunSettings gunSetting;
}
