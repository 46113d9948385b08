/*
 * Play-mode touch contract; down and up carry a finger index for multi-touch, but tap does not.
 */
using UnityEngine;

namespace Script.Interfaces
{
    /// <summary>
    /// 游戏运行状态的Gesture处理器接口
    /// </summary>
    public interface IPlayGestureHandler
    {
        void OnDown(Vector2 point, int fingerIndex);
        void OnUp(Vector2 point, int fingerIndex);
        void OnTap(Vector2 point);
    }
}
