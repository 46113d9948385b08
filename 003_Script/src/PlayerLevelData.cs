using System;

[Serializable()]
/// <summary>
/// 玩家等级/经验表
/// </summary>
public class PlayerLevelData {

    /// <summary>
    /// NextLevelExp is a running total, not the gap from the previous level.
    /// </summary>
    public int Id;
    /// <summary>
    /// 达到下级所需总经验
    /// </summary>
    public int NextLevelExp;
    /// <summary>
    /// 当前等级拥有总体力上限
    /// </summary>
    public int MaxStamina;

    
}
