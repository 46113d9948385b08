using UnityEngine;

/// <summary>
/// 常量配置
/// </summary>
public class ConstDataPageID
{
    ///官方商城ID
    public const int OFFICIAL_STORE_ID = 9999;
    /// <summary>
    /// 自定义库ID
    /// </summary>
    public const int CUSTOM_PAGE_ID = 10000;
    /// <summary>
    /// 喜欢库ID
    /// </summary>
    public const int FAVOURITES_PAGE_ID = 10001;
    /// <summary>
    /// 所有库(默认)
    /// </summary>
    public const int LIBRARIES = 10002;
    /// <summary>
    /// 预留开关
    /// </summary>
    public const int ALL_PAGE_ID = 10003;
    /// <summary>
    /// 商城分页
    /// </summary>
    public const int STORE_PAGE_ID = 10004;
}
