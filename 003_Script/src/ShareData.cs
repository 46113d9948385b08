using System;

/// <summary>
/// One share task row. ShareType and ShareChannelType are integer codes listed on the fields. Each
/// of the two reward slots pairs a type with an amount.
/// </summary>
[Serializable()]
/// <summary>
/// 分享相关， 分享任务开发需求.xlsx
/// </summary>
public class ShareData
{

    /// <summary>
    /// 分享任务ID，自增
    /// </summary>
    public int Id;
    /// <summary>
    /// 1:分享按钮,2:自定义关卡分享,3:无尽挑战分享,4:关注我们分享
    /// </summary>
    public int ShareType;
    /// <summary>
    /// Button按钮标题或文本标题
    /// </summary>
    public string Title;
    /// <summary>
    /// 分享渠道，微信=1，QQ=2，微信+QQ都显示=3
    /// </summary>
    public int ShareChannelType;
    /// <summary>
    /// 每日可分享次数
    /// </summary>
    public int DailyTimes;
    /// <summary>
    /// 奖励类型1
    /// </summary>
    public int ShareRewardType1;
    /// <summary>
    /// 奖励数量1
    /// </summary>
    public int RewardAmount1;
    /// <summary>
    /// 奖励类型2
    /// </summary>
    public int ShareRewardType2;
    /// <summary>
    /// 奖励数量2
    /// </summary>
    public int RewardAmount2;
}
