/*
 * Holds a player's attack mode, plane state, gun name list and speed level as a value type. Reset
 * only puts SpeedLevel back to the data's default; the other fields keep their values.
 */
using System.Collections.Generic;
using Script.Module.Object.ObjectData;

namespace Script.Manager.Object.ObjectLogic
{
    public struct PlayerState
    {
        public PlayerAttackState AttackState;
        public PlayerPlaneState PlaneState;
        public List<string> GunsList;
        public int SpeedLevel;
        
        public void Reset(PlayerObjectData data)
        {
            SpeedLevel = data.PhysicsPlayerSettingsData.DefaultSpeedLevel;
        }
     }
}
