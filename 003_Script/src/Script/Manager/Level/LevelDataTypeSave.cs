/*
 * Declares three serializable save records for a level: one placed object as an id plus a data
 * string, the editor state (last edit time, track points, editor spawn point, upload flag), and
 * player motion settings with preset defaults.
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
    // 关卡存档信息
    [Serializable]
    public class ObjectSaveData
    {
        public int SrcId;
        public string ObjectData;
    }

    // 关卡的编辑数据
    [Serializable]
    public class LevelEditData
    {
        public long LastEditTime;
        public List<Vector3> TrackList;
        public Vector2 EditBornPoint;
        public bool CanBeUpload;
    }

    // 关卡相关的人物数据
    [Serializable]
    public class LevelPlayerData
    {
        /// <summary>
        /// These initial values apply to every new LevelPlayerData.
        /// </summary>
        public int SpeedLevel = 2;
        public float Gravity = -70f;
        public float SpeedUpRate = 1.1f; //跳跃保持速度的比率,向量的内积保留比率
        public float JumpHeight = 2.5f;
    }
}
