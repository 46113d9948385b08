/*
 * Base for saved user data: implements Unity's serialization callbacks with empty virtual hooks
 * that subclasses override to rebuild or flatten state.
 */
using UnityEngine;

namespace Script.Manager.Storage.UserStorage
{
    /// <summary>
    /// 用户存档类。
    /// 用于在本地文件做数据存储，单一数据。
    /// 需要继承UserStorageData。
    /// 使用时调用LocalStorageManager的GetUserData方法。
    /// </summary>
    public abstract class UserStorageData : ISerializationCallbackReceiver
    {
        public virtual void OnBeforeSerialize()
        {
           
        }

        public virtual void OnAfterDeserialize()
        {
            
        }
    }
}
