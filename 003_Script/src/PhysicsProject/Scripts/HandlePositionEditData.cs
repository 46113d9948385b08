/*
 * Data holder pairing a target transform with its original position and beat data for panel
 * editing.
 */
using Script.Interfaces;
using UnityEngine;
using Script.Module.Object.ObjectData;

namespace PhysicsProject.Scripts
{
    public class HandlePositionEditData:IPanelEditableData
    {
        public Transform Target;
        public Vector3 OriginPos;
        public BeatData BeatData;
    }
}
