/*
 * Win32 hook callback signature whose lParam is marshalled as a reference to an MSG.
 */
using System;

namespace Script.WindowsInteractive
{
	public delegate IntPtr HookProc(int code, IntPtr wParam, ref MSG lParam);
}
