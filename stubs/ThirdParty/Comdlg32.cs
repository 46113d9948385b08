// Stand-in for the Windows common dialog library (comdlg32.dll's GetOpenFileName) that Script.WindowsInteractive's
// OpenFileDlg opens: the host answers the next dialog with the path its `dialog <path>` input line named, and with
// none named the dialog is cancelled, as a player closing it would.
using System.IO;
using Script.WindowsInteractive;

namespace Script.WindowsInteractive
{
    public static class Comdlg32
    {
        /// <summary>The answer of the next file dialog, set by the host; null cancels it.</summary>
        public static string NextFile { get; set; }

        public static bool GetOpenFileName(OpenFileName ofn)
        {
            string chosen = NextFile;
            NextFile = null;
            if (string.IsNullOrEmpty(chosen)) return false;
            ofn.file = chosen;
            ofn.fileTitle = Path.GetFileName(chosen);
            return true;
        }
    }
}
