/*
 * Swipe directions as bit values: each single direction has its own bit, and composite members
 * combine them with bitwise OR.
 */
#pragma warning disable CS1591
using UnityEngine;
namespace UgcCore.Define
{
    /// <summary>
    /// Defines all possible ways in which the swipes can be oriented.
    /// </summary>
    public enum SwipeDirection
    {
        Right = 0x01,
        Left = 0x02,
        Up = 0x04,
        Down = 0x08,
        UpperLeftDiagonal = 0x10,
        UpperRightDiagonal = 0x20,
        LowerRightDiagonal = 0x40,
        LowerLeftDiagonal = 0x80,

        None = 0x00,

        Vertical = Up | Down,
        Horizontal = Left | Right,
        Cross = Vertical | Horizontal,

        UpperDiagonals = UpperLeftDiagonal | UpperRightDiagonal,
        LowerDiagonals = LowerLeftDiagonal | LowerRightDiagonal,
        Diagonals = UpperDiagonals | LowerDiagonals,

        /// <summary>
        /// Covers all eight single bits, 0xFF. Test a direction against a mask with (mask &amp;
        /// direction) != 0.
        /// </summary>
        All = Right | Left | Up | Down | UpperDiagonals | LowerDiagonals
    }
}
