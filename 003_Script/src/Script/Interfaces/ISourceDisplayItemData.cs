/*
 * Read-only pair of a source id and a thumbnail path.
 */
namespace Script.Interfaces
{
    public interface ISourceDisplayItemData
    {
        int SrcId { get; }
        string ThumbPath { get; }
    }
}
