/*
 * Stores a decoration's direction as an index into eight angles 45 degrees apart.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Script.Manager.Object.ObjectData
{
    [Serializable]
    public class DecoDirectionData : EditObjectData
    {
        public int DirectionIndex = 0;

        private List<float> _angleList = new List<float>
        {
            0,
            45,
            90,
            135,
            180,
            225, 
            270, 
            315
        };

        public float GetAngle()
        {
            // Throws if DirectionIndex is outside 0 to 7, for example after loading another value.
            return _angleList[DirectionIndex];
        }

        public void IncreaceIndex()
        {
            // Wraps after the last entry: index 7 becomes 8 % 8 = 0, so 315 degrees goes back to
            // 0.
            DirectionIndex = (++DirectionIndex) % (_angleList.Count);
        }
    }
}
