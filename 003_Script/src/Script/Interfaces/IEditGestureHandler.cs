using UgcCore.Define;
using UnityEngine;

namespace Script.Interfaces
{
    /// <summary>
    /// 编辑模式下，手势触控处理接口
    /// </summary>
    public interface IEditGestureHandler
    {
        /// <summary>
        /// 手指按下
        /// </summary>
        /// <param name="point">屏幕坐标</param>
		/// <param name="selectionObject">手指按下时，光线对应的物体</param>
        void OnDown(Vector2 point, GameObject selectionObject);

        /// <summary>
        /// 手势释放
        /// </summary>
        /// <param name="point">屏幕坐标</param>
		/// <param name="selectionObject">手指按下时，光线对应的物体</param>
        void OnUp(Vector2 point, GameObject selectionObject);

        /// <summary>
        /// 手指点击屏幕
        /// </summary>
        /// <param name="point">屏幕坐标</param>
		/// <param name="selectionObject">手指点击时，光线对应的物体</param>
        void OnTap(Vector2 point, GameObject selectionObject);

        /// <summary>
        /// 处理拖拽手势
        /// </summary>
        /// <param name="phase">阶段</param>
		/// <param name="selectionObject">手指按下时，光线对应的物体</param>
        /// <param name="startPoint">拖动开始点</param>
        /// <param name="currentPoint">拖动当前位置</param>
        /// <param name="delta">基于最原始拖动点的差量</param>
        void OnDrag(GesturePhase phase, GameObject selectionObject, Vector2 startPoint, Vector2 currentPoint,
            Vector2 delta);


        /// <summary>
        /// 处理缩放手势
        /// </summary>
        /// <param name="phase">阶段</param>
        /// <param name="direction">方向</param>
        void OnPinch(GesturePhase phase, PinchDirection direction);


        /// <summary>
        /// 处理停
        /// </summary>
        /// <param name="phase">阶段</param>
        /// <param name="selectionObject">手指按下时，光线对应的物体</param>
        /// <param name="currentPoint">停住的屏幕位置</param>
        void OnHover(HoverPhase phase, GameObject selectionObject, Vector2 currentPoint);

        /// <summary>
        /// 长按
        /// </summary>
        /// <param name="position">长按屏幕坐标</param>
        /// <param name="selectionObject">长按时,光线对应的物体</param>
        /// <param name="elapsedTime">长按经过时间</param>
        void OnLongPress(Vector2 position, GameObject selectionObject, float elapsedTime);

        /// <summary>
        /// Unlike the touch callbacks, this one carries no screen point or selected object, only
        /// the scroll amount.
        /// </summary>
        void OnWheelScroll(float delta); //滚轮滚动
    }
}
