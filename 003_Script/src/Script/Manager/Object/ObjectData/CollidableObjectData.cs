/*
 * Adds a collider size and center, by default a unit box at the object's origin.
 */
using System;
using UnityEngine;

namespace Script.Manager.Object.ObjectData
{
    [Serializable]
    public class CollidableObjectData : EditObjectData
    {
        public Vector3 ColliderSize = Vector3.one;
        public Vector3 ColliderCenter = Vector3.zero;
    }
}
