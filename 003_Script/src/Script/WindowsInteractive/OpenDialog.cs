/*
 * Interop types for Windows dialogs. OpenFileName mirrors the Win32 OPENFILENAME structure field
 * for field. OpenFileDlg passes one to Comdlg32.GetOpenFileName and invokes the callback with that
 * same object only when the call returns true. POINT and RECT mirror the Win32 structures named in
 * their comments.
 */
using System;
using System.Runtime.InteropServices;

namespace Script.WindowsInteractive
{
    /// <summary>
    /// Sequential layout keeps the fields in declaration order, as the native structure expects, so
    /// their order must not change. As the Win32 structure requires, the caller sets structSize,
    /// file and maxFile before the call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public class OpenFileName
    {
        public int structSize = 0;
        public IntPtr dlgOwner = IntPtr.Zero;
        public IntPtr instance = IntPtr.Zero;
        public string filter = null;
        public string customFilter = null;
        public int maxCustFilter = 0;
        public int filterIndex = 0;
        public string file = null;
        public int maxFile = 0;
        public string fileTitle = null;
        public int maxFileTitle = 0;
        public string initialDir = null;
        public string title = null;
        public int flags = 0;
        public short fileOffset = 0;
        public short fileExtension = 0;
        public string defExt = null;
        public IntPtr custData = IntPtr.Zero;
        public IntPtr hook = IntPtr.Zero;
        public string templateName = null;
        public IntPtr reservedPtr = IntPtr.Zero;
        public int reservedInt = 0;
        public int flagsEx = 0;
    }

    public class OpenFileDlg
    {
        /// <summary>
        /// Set while a dialog call runs; a call made then returns at once without invoking its
        /// callback.
        /// </summary>
        static bool isOpen = false;

        public static void OpenFileSelectDialog(OpenFileName file, Action<OpenFileName> completeFunc)
        {
            if (OpenFileDlg.isOpen == true)
                return;
            OpenFileDlg.isOpen = true;
            bool chosen = Comdlg32.GetOpenFileName(file);
            OpenFileDlg.isOpen = false;
            // A false result skips the callback; a true one passes the same object that went into
            // the call.
            if (chosen) completeFunc?.Invoke(file);
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT //在winuser.h里定义
    {
        public int x;
        public int y;

        public POINT(int aX, int aY)
        {
            x = aX;
            y = aY;
        }

        public override string ToString()
        {
            // Formats as "(3, 4)".
            return "(" + x + ", " + y + ")";
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct RECT //在windef.h里定义
    {
        public int Left;      //最左坐标
        public int Top;       //最上坐标
        public int Right;     //最右坐标
        public int Bottom;    //最下坐标

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public override string ToString()
        {
            // Formats as "(0, 0, 800, 600)".
            return "(" + Left + ", " + Top + ", " + Right + ", " + Bottom + ")";
        }
    }
}
