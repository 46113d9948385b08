/*
 * Describes a gun as a start delay, a shot effect prefab and a list of shot patterns, each paired
 * with a fire point name.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PhysicsGunSettings", menuName = "Physics/PhysicsGunSettings")]
public class PhysicsGunSettings : ScriptableObject
{
    public float startDelay = 0f;

    public GameObject shotEffect;

    public List<ShotPatternItem> shotPatterns;
}

[System.Serializable]
public class ShotPatternItem
{
    public PhysicsShotPattern pattern;

    /// <summary>
    /// Hidden in the inspector, so each entry keeps the name "shooter" unless code or serialized
    /// data sets it.
    /// </summary>
    [HideInInspector]
    public string firePointName = "shooter";
}
