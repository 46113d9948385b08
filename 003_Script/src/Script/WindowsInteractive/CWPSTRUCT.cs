/*
 * Sequential layout of the Win32 CWPSTRUCT; field order lParam, wParam, message, hwnd matches the
 * native struct.
 */
using System;
using System.Runtime.InteropServices;

namespace Script.WindowsInteractive
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct CWPSTRUCT
    {
        public IntPtr lParam;
        public IntPtr wParam;
        /// <summary>
        /// Marshalled as a 4-byte unsigned value to match the native UINT.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public WM message;
        public IntPtr hwnd;
    };
}
