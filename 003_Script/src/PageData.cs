/// <summary>
/// Page tab row. UnSelectIconPath and SelectIconPath hold the icons for the unselected and selected
/// states.
/// </summary>
[System.Serializable()]
public class PageData {
    /// <summary>
    /// ID
    /// </summary>
    public int Id;
    /// <summary>
    /// 名称
    /// </summary>
    public string Name;
    /// <summary>
    /// 顶部素材
    /// </summary>
    public string UnSelectIconPath;
    /// <summary>
    /// 中间素材
    /// </summary>
    public string SelectIconPath;
    /// <summary>
    /// 描述（暂时用不到）
    /// </summary>
    public string Detail;

}
