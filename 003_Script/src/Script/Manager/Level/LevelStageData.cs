/*
 * A serializable scene layout of a level: ground, background and skybox material ids, placed
 * objects as id-plus-data records, audio data for waveform drawing and beat offset, the spawn
 * point, and the rightmost column.
 */
using System;
using System.Collections.Generic;
using Script.Module.GameReward;
using Script.Module.Stage.StageBackground;
using UnityEngine;
using Script.Interfaces;
using Object = System.Object;
using Script.Manager.GameAudio;

namespace Script.Manager.Level
{
    /// <summary>
    /// 关卡的场景布置数据
    /// </summary>
    [Serializable]
    public class LevelStageData
    {
        public int GroundSrcId; //地面素材的Id
        public int BackgroundSrcId; //背景素材的Id
        public BackgroundInfo BackgroundInfo; //背景相关的信息
        public string SkyBoxSrcId; //天空盒子素材ID
        public List<ObjectSaveData> ObjectDataList = new List<ObjectSaveData>();
        public List<float> AudioProcesserList; //音频数据(用于音频绘制)
        public float[] AudioWaveForm; //音频采样数据
        public long AudioTapOffset; //音频拍子偏移
        public Vector2 BornPoint; //关卡出生点
        /// <summary>
        /// The default is 10. The parkour and shooter checkers pass the level once the player's x
        /// exceeds this value plus 1.
        /// </summary>
        public int MaxRightColumn = 10; //向右最大的列大数
    }
}
