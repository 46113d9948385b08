/*
 * Internal keyboard executor whose key events go to a replaceable IkeyboardHandler.
 */
using UgcCore.IOInput.KeyBoardExecutor;
#pragma warning disable CS1591
namespace UgcCore.Interfaces
{
    internal interface IKeyboardExecutor : IIOInputExecutor
    {
        void UpdateKeyboardHandler(IkeyboardHandler keyboardHandler);
    }
}
