/*
 * A serializable header record for one level, holding its display data, mode, difficulty, creation
 * time, length, reward and checkpoint counts, bloom flag and saved audio settings.
 */
using System;
using Script.Module.GameReward;
using Script.Module.Stage.StageBackground;
using UnityEngine;
using Script.Interfaces;
using Object = System.Object;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using static Script.Manager.Net.NetManager;
using UgcCore.Enums;

namespace Script.Manager.Level
{
    [Serializable]
    public class LevelInfo
    {
        public string Id; //id
        /// <summary>
        /// A new record starts with this placeholder name and with empty description, version and
        /// remote id strings.
        /// </summary>
        public string Name = "未命名"; //关卡名
        public string Desc = ""; //关卡描述
        public LevelMode Mode; //关卡模式
        public string Version = ""; //版本号
        public int Difficulty; //难度
        public long CreateTime; //创建日期
        public string LevelIconName; //图标，仅用于存储显示的时候，比如 1
        public string LevelThumbImageName; //缩略图，仅用于存储显示的时候，比如 1
        public int Length; //通关距离
        public int SpecialRewardCount; //特殊(隐藏)奖励的数量
        public int RewardCount; //普通奖励的数量
        public bool IsBloomOn;
        /// <summary>
        /// LevelEditPlayTrick reads this field's EndTime as the end of audio playback in test play.
        /// </summary>
        public AudioSavedInfo AudioSavedInfoData = new AudioSavedInfo(); //音乐的存储数据
        public int ReviveCheckPointCount; //旗帜可复活点数量
        public string RemoteId = ""; //远程ID(只有远程关卡有)
    }
}
