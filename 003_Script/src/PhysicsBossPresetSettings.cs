/*
 * Pairs sprites with boss settings and with bullet prefabs in two editable lists, so each boss or
 * bullet choice carries its own picture.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PhysicsBossPresetSettings", menuName = "Physics/PhysicsBossPresetSettings")]
public class PhysicsBossPresetSettings : ScriptableObject
{
    [Header("Boss Presets")]
    public List<BossPresetItem> bossPresetItems;

    [Header("Bullet Presets")]
    public List<BulletPresetItem> bulletPresetItems;

    /// <summary>
    /// Marked serializable so Unity saves each entry and shows it inline within the list in the
    /// inspector.
    /// </summary>
    [System.Serializable]
    public class BossPresetItem
    {
        public Sprite avatar;
        public PhysicsBossSettings setting;
    }

    [System.Serializable]
    public class BulletPresetItem
    {
        public Sprite image;
        public GameObject prefab;
    }
}
