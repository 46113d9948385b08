/*
 * Ground object data that is built directly from a source id.
 */
namespace UgcCore.ObjectCore.Data
{
    public class GroundObjectData : CommonObjectData
    {
        public GroundObjectData(int srcId)
        {
            SrcId = srcId;
        }
    }
}
