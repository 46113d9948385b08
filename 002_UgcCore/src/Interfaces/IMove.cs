/*
 * Movable object with relative and absolute moves, speeds, size and position;
 * GameCamera.StartFollow takes one.
 */
using UnityEngine;
#pragma warning disable CS1591

namespace UgcCore.Interfaces
{
    public interface IMove
    {
        void Move(Vector2 point);
        void MoveTo(Vector2 point);
        float GetVerticalSpeed(); 
        float GetHorizontalSpeed();
        float GetCurrentHorizontalSpeed();
        Vector3 GetSize();
        Vector3 GetPosition();
    }
}
