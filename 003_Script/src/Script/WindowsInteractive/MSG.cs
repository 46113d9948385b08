/*
 * Fields marshal in declared order because of the sequential layout; message is marshalled as a
 * 4-byte unsigned value.
 */
using System;
using System.Runtime.InteropServices;

namespace Script.WindowsInteractive
{
	// This is the Win32 MSG structure

	[StructLayout(LayoutKind.Sequential)]
	public struct MSG
	{
		public IntPtr	hwnd;
		[MarshalAs(UnmanagedType.U4)]
		public  WM	message;
		public IntPtr wParam;
		public IntPtr lParam;
		public ushort	time;
		public POINT	pt;
	}
}
