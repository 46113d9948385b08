/*
 * Platform data sized by a Row and Column count, with an origin moved by StartPoint on x and y and
 * back by half a grid cell.
 */
namespace Script.Manager.Object.ObjectData
{
    using Script.Manager.Game;
    using UnityEngine;

    public class StretchableWallData : PlatformData
    {
        public int Row = 2;
        public int Column = 2;
        public Vector2 StartPoint = new(-1, -1);

        public override Vector3 Size
        {
            get
            {
                var size = base.Size;
                // Each side is one more than its count, so the default 2 by 2 gives a 3 by 3 size.
                size.x = Column + 1;
                size.y = Row + 1;
                return size;
            }
        }

        public override Vector3 GetLocationOrigin()
        {
            var point = Position;
            point.x += StartPoint.x;
            point.y += StartPoint.y;
            // Half the grid size comes from the stage config via the game singleton.
            point -= GameManager.GetInstance().GetApplication().GameApplicationConfig.StageConfigData.HalfGridSize;
            return point;
        }
    }
}
