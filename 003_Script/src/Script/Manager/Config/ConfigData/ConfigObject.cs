/*
 * Base config asset whose empty Unity serialization hooks let subclasses build lookup tables after
 * loading.
 */
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class ConfigObject : ScriptableObject, ISerializationCallbackReceiver
    {
        public virtual void OnBeforeSerialize()
        {
        }

        public virtual void OnAfterDeserialize()
        {
        }
    }
}
