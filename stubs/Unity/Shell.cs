// Stand-in for the desktop shell opening a folder, which System.Diagnostics.Process.Start(folder) asks of it in the
// Unity player (SystemModule's data-folder chord). The host has no desktop and .NET refuses a folder as a program, so
// the folder is printed instead. It is declared in the caller's namespace, where it is found before the imported
// System.Diagnostics.Process, so that no other user of Process (the tests, the host) meets a second type of that name.
namespace Script.Module.System
{
    internal static class Process
    {
        public static void Start(string fileName)
        {
            UnityEngine.Debug.Log("open folder: " + fileName);
        }
    }
}
