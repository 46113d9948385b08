namespace Script.WindowsInteractive
{
    /// <summary>
    /// Win32 window message id, the 32-bit unsigned message field of MSG and CWPSTRUCT.
    /// </summary>
    public enum WM : uint
    {
    }
}
