/*
 * Signals an erase toggle under the fixed Erase name, with IsErase set from the argument.
 */
using UgcCore.EventCore.EventImplements;

namespace Script.Events
{
    public class EraseEvent : CommonEvent
    {
        public const string Erase = "_erase";
        public bool IsErase = false;
        public EraseEvent(bool isErase) : base(Erase)
        {
            IsErase = isErase;
        }
    }
}
