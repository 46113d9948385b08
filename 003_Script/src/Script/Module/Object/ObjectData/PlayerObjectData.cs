/*
 * Player data carrying physics settings. The constructor requires a source id and stores it in
 * SrcId.
 */
using System;
using Script.Manager.Object.ObjectData;
using Script.Module.Stage;
using UnityEngine;


namespace Script.Module.Object.ObjectData
{
    [global::System.Serializable]
    public class PlayerObjectData : CollidableObjectData
    {
        public PhysicsPlayerSettings PhysicsPlayerSettingsData;
        public PlayerObjectData(int srcId)
        {
            SrcId = srcId;
        }
    }
}
