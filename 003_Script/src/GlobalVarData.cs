using System;

/// <summary>
/// Global tuning values loaded from a config table. Fields are filled by name during
/// deserialization, so renaming a field stops its column from loading. Rates are floats and counts
/// or intervals are ints. StaminaRecoverInterval is in seconds.
/// </summary>
[Serializable()]
/// <summary>
/// 全局变量表
/// </summary>
public class GlobalVarData
{
    /// <summary>
    /// 主键 ID
    /// </summary>
    public int Id;
    /// <summary>
    /// 体力扣除倍率
    /// </summary>
    public float StaminaDeductRate;
    /// <summary>
    /// 体力恢复间隔时间(秒)
    /// </summary>
    public int StaminaRecoverInterval;
    /// <summary>
    /// 体力补满消耗钻石
    /// </summary>
    public int RefillCostDiamonds;
    /// <summary>
    /// 体力购买获得的体力
    /// </summary>
    public int RefillGetStamina;
    /// <summary>
    /// 交易税
    /// </summary>
    public float userShopCoverCharge;
    /// <summary>
    /// 交易所总商品
    /// </summary>
    public int userShopCount;
    /// <summary>
    /// 公共资源(物体、背景)商店最多上架个数
    /// </summary>
    public int baseResoSize;
    /// <summary>
    /// 最小日常任务次数
    /// </summary>
    public int minEveryDayTaskTime;
    /// <summary>
    /// 最大日常任务次数
    /// </summary>
    public int maxEveryDayTaskTime;
    /// <summary>
    /// 体力恢复日常任务次数
    /// </summary>
    public int restEveryDayTaskTime;
    /// <summary>
    /// 关卡被点赞
    /// </summary>
    public int LikesEXP;
    /// <summary>
    /// 通关关卡
    /// </summary>
    public int PlayerEXP;
    /// <summary>
    /// 资源出售经验转换
    /// </summary>
    public float SellResEXPRate;
    /// <summary>
    /// 资源出售经验转换
    /// </summary>
    public float SellResEXPGoldRate;

    /// <summary>
    /// 客户端显示的经验奖励比例
    /// </summary>
    public float ClientDisplayEXPRate;

    #region 每日经验和金币上限
    /// <summary>
    /// 被游玩回馈因子
    /// </summary>
    public int PlayedRate;
    /// <summary>
    /// 关卡点赞回馈因子
    /// </summary>
    public int LevelLikesRate;
    /// <summary>
    /// 玩家被点赞回馈因子
    /// </summary>
    public int PlayerLikesRate;
    /// <summary>
    /// 玩家被关注回馈因子
    /// </summary>
    public int FollowedRate;
    #endregion

    #region 玩家V经验

    /// <summary>
    /// 定时宝箱领取间隔时间
    /// </summary>
    public int TimeChestInterval;
    /// <summary>
    /// 金币转巅峰经验比率
    /// </summary>
    public float GoldToBEXPRate;
    /// <summary>
    /// 钻石转巅峰经验比率
    /// </summary>
    public float DiamondToBEXPRate;
    /// <summary>
    /// 巅峰任务：玩家首次登录时间间隔
    /// </summary>
    public int BMailFirstLoginTimeInterval;
    /// <summary>
    /// 巅峰任务：每日被点赞达到上限
    /// </summary>
    public int BMailLevelLikesMax;
    /// <summary>
    /// 巅峰任务：每日关卡点赞达到上限
    /// </summary>
    public int BMailPlayerLikesMax;
    /// <summary>
    /// 巅峰任务：每日被游玩达到上限
    /// </summary>
    public int BMailLevelPlayedMax;
    /// <summary>
    /// 巅峰任务：每日被关注达到上限
    /// </summary>
    public int BMailPlayerFollowMax;
    #endregion

    #region 每日经验和金币上限

    /// <summary>
    /// 每日体验时长转化比率
    /// </summary>
    public int DailyDisExTimeRate;
    /// <summary>
    /// 发布自定义普通关卡每日获得经验上限
    /// </summary>
    public int DailyTotalEXP;
    /// <summary>
    /// 发布自定义普通关卡每日获得金币上限
    /// </summary>
    public int DailyTotalGold;
    /// <summary>
    /// 杰出自定义关卡奖励系数
    /// </summary>
    public float DailyTotalCustomRate;
    /// <summary>
    /// 杰出自定义关卡宝箱
    /// </summary>
    public int DailyCustomBagID;
    #endregion
}
