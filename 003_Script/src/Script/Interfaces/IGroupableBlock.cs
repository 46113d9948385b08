/*
 * Grouping contract: a group check plus a binding flag that can be read and set.
 */
namespace Script.Interfaces
{
    public interface IGroupableBlock
    {
        bool CanGroup();

        bool IsBinding();

        void SetBinding(bool value);
    }
}
