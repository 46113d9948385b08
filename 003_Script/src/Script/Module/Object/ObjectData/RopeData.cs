/*
 * Rope defined by start and end points relative to Position. Size is their span plus one on each
 * axis, so the defaults (-1,0) to (1,0) give 3 by 1.
 */
using Script.Manager.Game;
using Script.Manager.Object.ObjectData;
using UnityEngine;


namespace Script.Module.Object.ObjectData
{
    [global::System.Serializable]
    public class RopeData : CollidableObjectData
    {
        public Vector2 StartPoint = new Vector3(-1, 0);
        public Vector2 EndPoint = new Vector3(1, 0);

        public override Vector3 Size
        {
            get
            {
                float width =  Mathf.Abs(EndPoint.x - StartPoint.x) + 1;
                float height = Mathf.Abs(EndPoint.y - StartPoint.y) + 1;
                return new Vector2(width, height);
            }
        }

        /// <summary>
        /// The origin uses the start point's world x and the lower world y of the two points. It is
        /// then shifted back by half a grid size and keeps Position's z.
        /// </summary>
        public override Vector3 GetLocationOrigin()
        {
            float z = Position.z;
            //开始位置的世界坐标
            Vector3 startPointToWorld = (Vector3)StartPoint + Position;
            Vector2 endPointToWorld = EndPoint + (Vector2)Position;
            startPointToWorld.y =  Mathf.Min(startPointToWorld.y, endPointToWorld.y);
            startPointToWorld -= GameManager.GetInstance().GetApplication().GameApplicationConfig.StageConfigData.HalfGridSize;
            startPointToWorld.z = z;
            return startPointToWorld;
        }
        
        
        
    }
}
