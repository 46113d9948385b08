/// <summary>
/// Id doubles as the score band. The three rates scale experience, gold and stamina cost for that
/// band.
/// </summary>
[System.Serializable()]
/// <summary>
/// 卓越自定义关卡表
/// </summary>

public class OutstandingCustomLevelData {

    /// <summary>
    /// 评分 占卓越自定标准比
    /// </summary>
    public int Id;

    /// <summary>
    /// 经验加成比
    /// </summary>
    public float ExpRate;
    /// <summary>
    /// 金币加成比
    /// </summary>
    public float GoldRate;
    /// <summary>
    /// 消耗体力加成比
    /// </summary>
    public float StaminaRate;

   
}
