/*
 * Spawn-point marker with the fixed container name "EditStartPoint", on the bottom layer -2. It
 * cannot be grouped, copied, erased or put in. MoveTo repositions it and refreshes its place in
 * ObjectHolder.
 */
using Script.GameEditor.EditTool;
using Script.Interfaces;
using Script.Manager.Game;
using Script.Manager.Object.ObjectRenderer;
using Script.Manager.Object.ObjectData;
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    /// <summary>
    /// 出生点
    /// </summary>
    public class EditStartPoint : EditObject
    {
        public EditStartPoint(EditObjectData objectData) : base(objectData)
        {
        }

        //固定名字
        protected override string GetContainerName()
        {
            return "EditStartPoint";
        }

        public void MoveTo(Vector2 point)
        {
            // The point is offset by half the object's size: point (3,4) with half size (0.5,1)
            // gives position (3.5,5).
            point += (Vector2)GetHalfSize();
            SetPosition(point);
            // ObjectHolder is updated right away so its occupancy matches the new position.
            _gameApplication.ObjectHolder.UpdateLocation(this);
        }
        
        
        /// <summary>
        /// 所在层
        /// 底层
        /// </summary>
        /// <returns></returns>
        public override int GetLayerIndex()
        {
            return -2;
        }

        /// <summary>
        /// Returning false here also makes IsBinding always false, so the marker always gets its
        /// own editor renderer.
        /// </summary>
        public override bool CanGroup()
        {
            return false;
        }
        
        public override bool CanCopy()
        {
            return false;
        }
        
        public override bool CanBeErased()
        {
            return false;
        }
        
        public override bool CanBePutIn()
        {
            return false;
        }
    }
}
