/*
 * Bit flags for edit directions; for example, Left | Down = 9, and None is 0.
 */
using System;

namespace Script.GameEditor.EditTool
{
    [Flags]
    public enum EditDirection
    {
        None = 0,
        Left = 1,
        Up = 2,
        Right = 4,
        Down = 8
    }
}
