/*
 * Platform data that adds one integer DirectionIndex field, defaulting to 0.
 */
namespace Script.Manager.Object.ObjectData
{
    using UnityEngine;

    public class UpDownPlatformData : PlatformData
    {
        public int DirectionIndex;
    }
}
