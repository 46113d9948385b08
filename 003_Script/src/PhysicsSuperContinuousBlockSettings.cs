/*
 * Holds a list of SuperContinuousBlockSettingPair entries for a super continuous block, as a
 * Physics menu asset.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(fileName = "PhysicsSuperContinuousBlockSettings", menuName = "Physics/PhysicsSuperContinuousBlockSettings")]
public class PhysicsSuperContinuousBlockSettings : ScriptableObject
{
    public List<SuperContinuousBlockSettingPair> list;
}
