/*
 * Four directions, Left, Up, Right and Down, numbered 0 to 3.
 */
using System;
#pragma warning disable CS1591
namespace UgcCore.Define
{
    [Flags]
    public enum Direction
    {
        Left = 0,
        Up,
        Right,
        Down,
    }
}
