/*
 * Holds the saved state of a placed object: source id, position, rotation, an optional config
 * asset and its grid cells. Size is looked up in the application's resource config by SrcId. By
 * default Position is treated as the object's center, so the origin is Position minus half the
 * size. For example, Position (5,3,0) and Size (2,4,1) give origin (4,1,-0.5) and center (5,3,0).
 */
using System;
using System.Collections.Generic;
using UgcCore.GameApplicationCore;
using UnityEngine;

namespace UgcCore.ObjectCore.Data
{
    [Serializable]
    public abstract class CoreObjectData
    {
        /// <summary>
        /// Id comes from a static counter at construction, so each instance gets the next value
        /// counting up from 0. NonSerialized keeps Id out of JSON, while OriId keeps a serialized
        /// copy of it.
        /// </summary>
        [NonSerialized] public int Id;
        public int OriId;
        public int SrcId;
        public Vector3 Position;
        public Vector3 Rotation;

        private static int id;

        /// <summary>
        /// 额外的配置文件 可以存一些数据, 用于保存
        /// </summary>
        public ScriptableObject ConfigData;

        public virtual Vector3 Size => GameApplication.CurrentApplication.GameApplicationConfig
            .GameResourceConfigData.ObjectResourceData[SrcId].GetSize();

        public Vector3 HalfSize => Size * 0.5f;

        public List<Vector2> LocationPoints = new List<Vector2>();
        public List<Vector2> LocationRelativeCenter = new List<Vector2>();

        protected CoreObjectData()
        {
            Id = id++;
            OriId = Id;
        }

        public Vector3 GetCenterPoint()
        {
            return GetLocationOrigin() + HalfSize;
        }

        public virtual Vector3 GetLocationOrigin()
        {
            return Position - HalfSize;
        }

        public Vector3 GetCenterOffset()
        {
            var offset = GetCenterPoint() - Position;
            offset.z = 0;
            return offset;
        }

        public virtual void OnBeforeSerialize()
        {
        }

        public virtual void OnAfterDeserialize()
        {
        }
    }
}
