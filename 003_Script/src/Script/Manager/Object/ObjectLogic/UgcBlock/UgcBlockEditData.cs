using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic.UgcBlock
{
    /// <summary>
    /// What a UgcBlock hands to its edit panel: the block itself.
    /// </summary>
    public class UgcBlockEditData : IPanelEditableData
    {
        public UgcBlock RefBlock;
    }
}
