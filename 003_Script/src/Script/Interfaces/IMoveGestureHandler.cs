using UgcCore.Define;
using UnityEngine;

namespace Script.Interfaces
{
    /// <summary>
    /// Handles drag only, and receives no selected object, unlike the edit handler's OnDrag.
    /// </summary>
    public interface IMoveGestureHandler
    {
        /// <summary>
        /// 处理拖拽手势
        /// </summary>
        /// <param name="phase">阶段</param>
        /// <param name="startPoint">拖动开始点</param>
        /// <param name="currentPoint">拖动当前位置</param>
        /// <param name="delta">基于最原始拖动点的差量</param>
        void OnDrag(GesturePhase phase, Vector2 startPoint, Vector2 currentPoint,
            Vector2 delta);
    }
}
