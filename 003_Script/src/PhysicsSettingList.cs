/*
 * Holds settings assets of any ScriptableObject type together in one list asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsSettingList", menuName = "Physics/PhysicsSettingList")]
public class PhysicsSettingList : ScriptableObject
{
    public List<ScriptableObject> list;
}
