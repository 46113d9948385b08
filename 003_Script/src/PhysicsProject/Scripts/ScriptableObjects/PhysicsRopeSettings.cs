/*
 * Defines an asset, created from the Physics menu, holding rope limits: widths 3 to 10, height 10
 * and angle 45 by default.
 */
using UnityEngine;

namespace PhysicsProject.Scripts.ScriptableObjects
{
    [CreateAssetMenu(fileName = "PhysicsRopeSettings", menuName = "Physics/PhysicsRopeSettings",order =0)]
    public class PhysicsRopeSettings : ScriptableObject
    {
        public int MaxWidth = 10;
        public int MaxHeight = 10;
        public float Angle = 45;
        public int MinWidth = 3;
    }
}
