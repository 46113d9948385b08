/*
 * Holds the keyboard state that KeyboardRecognizer updates and passes to its events: the names of
 * the keys currently held, the last pressed and released key names, and the modifier flags.
 */
using System.Collections.Generic;

namespace UgcCore.IOInput.KeyBoardExecutor
{
    public class KeyboardInfo
    {
        public readonly List<string> DownList = new List<string>();
        public string DownKey;
        public string UpKey;
        public bool IsShiftDown;
        public bool IsCtrlDown;
        public bool IsAltDown;
        public bool IsCommand;

        public bool GetIsModifier()
        {
            return IsShiftDown | IsCtrlDown | IsAltDown | IsCommand;
        }
    }
}
