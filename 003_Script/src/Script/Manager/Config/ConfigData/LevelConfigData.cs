using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    /// <summary>
    /// Default source ids and music for new levels; start point and kill wall share id 65 by
    /// default.
    /// </summary>
    public class LevelConfigData : ConfigObject
    {
        /// <summary>
        /// 默认的编辑音乐名称
        /// </summary>
        [Header("默认编辑音乐名称")] public string DefaultEditMusicName;
        
        /// <summary>
        /// 默认的编辑音乐的Md5
        /// </summary>
        [Header("默认编辑音乐MD5")] public string DefaultEditMusicMd5;

        /// <summary>
        /// 关卡运行角色默认出生点
        /// </summary>
        [Header("运行出生点")] public Vector2 PlayBornPoint=Vector2.zero;

        /// <summary>
        /// 背景资源ID
        /// </summary>
        [Header("默认背景资源ID")] public int DefaultBackgroundSrcId = 100;
        
        /// <summary>
        /// 默认起始点资源
        /// </summary>
        [Header("默认起始点资源ID")]public int DefaultStartPointSrcId=65;
        
        /// <summary>
        /// 默认死亡墙资源ID
        /// </summary>
        [Header("默认死亡墙资源ID")]public int DefaultKillWallSrcId=65;
        
        /// <summary>
        /// 默认地面资源ID
        /// </summary>
        [Header("默认地面资源ID")] public int DefaultGroundSrcId=55;
        
        /// <summary>
        /// 默认的特殊奖励物品ID
        /// </summary>
        [Header("特殊奖励物品ID")] public int SpecialRewardId=139;
        
        /// <summary>
        /// 默认起始墙资源ID
        /// </summary>
        [Header("起始墙的资源ID")] public int DefaultStartWallSrcId=550;
    }
}
