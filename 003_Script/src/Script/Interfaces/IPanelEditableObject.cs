namespace Script.Interfaces
{
    /// <summary>
    /// 面板类交互接口
    /// </summary>
    public interface IPanelEditableObject
    {
        /// <summary>
        /// 获取面板所需数据
        /// </summary>
        /// <returns></returns>
        IPanelEditableData GetEditData();

        /// <summary>
        /// Receives data of the same kind that GetEditData handed to the panel, after editing.
        /// </summary>
        void EditComplete(IPanelEditableData panelEditableData);
        
        int GetSrcId();
    }
}
