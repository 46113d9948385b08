/*
 * Vertical placement for prompt text, Up, Center or Down, numbered zero to two.
 */
namespace Script.UILogic.Common
{
    public enum PromptTextPosition
    {
        Up,
        Center,
        Down,
    }
}
