/*
 * Drag contract for editor objects: a CanDrag check, then Lift, Drag and Locate, with IsLocated as
 * a read-only flag. Position can be set three ways: from a Vector3, from a Vector2 or from two
 * floats. Size, center offset and a list of Vector2 cells describe the object's footprint.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Interfaces
{
    public interface IDragable
    {
        bool CanDrag();
        void Lift(); // 拿起来
        void Drag(); // 拿起后的拖动
        void Locate(); // 定位
        void SetPosition(Vector3 position);
        void SetPosition(Vector2 position);
        void SetPosition(float x, float y);
        Vector3 GetPosition();

        /// <summary>
        /// 获取物体的世界坐标绝对中心点
        /// </summary>
        /// <returns></returns>
        Vector3 GetCenterPoint();

        int GetLayerIndex();

        bool IsLocated { get; }
        
        Vector3 GetSize();
        
        Vector3 GetCenterOffset();

        /// <summary>
        /// 获取元素经格子的编号
        /// </summary>
        List<Vector2> GetLocationRelativeCenter();
    }
}
