/*
 * Callbacks for a key going down, going up and being held, each with KeyboardInfo.
 */
using UgcCore.IOInput.KeyBoardExecutor;
#pragma warning disable CS1591

namespace UgcCore.Interfaces
{
    public interface IkeyboardHandler
    {
        void OnKeyDown(KeyboardInfo keyInfo);
        void OnKeyUp(KeyboardInfo keyInfo);
        void OnKeyHeld(KeyboardInfo keyInfo);
    }
}
