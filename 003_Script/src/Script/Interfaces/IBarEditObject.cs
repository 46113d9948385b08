/*
 * Contract for an object edited by grid position: it raises EnterEditEvent with itself as the
 * argument, and MoveToGrid and EditEnd take grid positions as Vector2.
 */
using System;
using UnityEngine;
using Script.Manager.Game;
using Script.Manager.Game.State;

namespace Script.Interfaces
{
    /// <summary>
    /// 头顶血条，或者玩家、道具的加减分可以编辑的物体
    /// </summary>
    public interface IBarEditObject
    {
        event Action<IBarEditObject> EnterEditEvent;
        
        void EditEnd(Vector2 grid);
        /// <summary>
        /// 移动到某个格子
        /// </summary>
        /// <param name="grid"></param>
        void MoveToGrid(Vector2 grid);
    }
}
