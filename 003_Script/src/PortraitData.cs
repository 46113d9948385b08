[System.Serializable()]
/// <summary>
/// 头像
/// </summary>
public class PortraitData {

    /// <summary>
    /// Avatar row, looked up by Id.
    /// </summary>
    public int Id;
    /// <summary>
    /// 名称
    /// </summary>
    public string Name;
    /// <summary>
    /// 资源名称
    /// </summary>
    public string IconPath;
    /// <summary>
    /// 描述
    /// </summary>
    public string Detail;


   
}
