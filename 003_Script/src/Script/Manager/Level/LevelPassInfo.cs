/*
 * Carries the results a finished level hands to LevelManager.PassLevel, including whether the
 * completion panel should open.
 */
using Script.Manager.Level.LevelLoader;
using UgcCore;

namespace Script.Manager.Level
{
    /// <summary>
    /// 通关结算所需要的数据,可以根据不同关卡,来传递不同的通关数据
    /// </summary>
    public class LevelPassInfo
    {
        public LevelType PlayLevelType;
        public string Author; // 作者
        public int AttemptCount; // 尝试次数
        public float UseTime; // 用时
        public int GotSpecialRewardCount; // 话题特殊奖励
        public int GetTotalRewardCount; // 话题总数量
        public bool ProcessCompletePanel; //是否弹出来完成面板
    }
}
