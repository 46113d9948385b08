/*
 * Holds the list of sprites a custom symbol block can use, as an asset made from the Physics menu.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsCustomSymbolBlockSettings", menuName = "Physics/PhysicsCustomSymbolBlockSettings")]
public class PhysicsCustomSymbolBlockSettings : ScriptableObject
{
    public List<Sprite> textures;
}
