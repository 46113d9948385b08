[System.Serializable()]
/// <summary>
/// 每日登陆奖励表
/// </summary>
public class LoginRewardData {

    /// <summary>
    /// 主键 ID
    /// </summary>
    public int Id;
    /// <summary>
    /// 登陆天数
    /// </summary>
    public int Days;
    /// <summary>
    /// 类型+数量
    /// </summary>
    public int RewardId;
    /// <summary>
    /// Count paired with RewardId; together they form the "type plus amount" described above.
    /// </summary>
    public int Num;
    /// <summary>
    /// 资源路径
    /// </summary>
    public string IconPath;
    /// <summary>
    /// 奖励物品名称
    /// </summary>
    public string RewardName;

    
}
