/*
 * Platform data whose width follows an editable Length, and whose origin moves by StartPoint on x
 * and back by half a grid cell.
 */
namespace Script.Manager.Object.ObjectData
{
    using Script.Manager.Game;
    using UnityEngine;

    [System.Serializable]
    public class EditablePlatformData : PlatformData
    {
        public Vector2 StartPoint = new(-1, 0);
        public int Length = 2;

        public override Vector3 Size
        {
            get
            {
                var size = base.Size;
                // Width is one more than Length, so the default Length of 2 gives a width of 3.
                size.x = Length + 1;
                return size;
            }
        }

        public override Vector3 GetLocationOrigin()
        {
            var point = Position;
            point.x += StartPoint.x;
            // Half the grid size is read from the stage config through the game singleton.
            point -= GameManager.GetInstance().GetApplication().GameApplicationConfig.StageConfigData.HalfGridSize;
            return point;
        }
    }
}
