/*
 * Callback signature for Win32 EnumThreadWindows; returning true continues the enumeration.
 */
using System;

namespace Script.WindowsInteractive
{
    public delegate bool EnumThreadDelegate(IntPtr Hwnd, IntPtr lParam);
}
