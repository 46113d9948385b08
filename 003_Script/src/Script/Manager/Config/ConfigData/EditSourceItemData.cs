/*
 * Serializable record for one edit source: its id, description, object type, attached config asset
 * and a limit count.
 */
using Script.Manager.Level;
using Script.Manager.Object;
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    [System.Serializable]
    public class EditSourceItemData
    {
        public int SrcId;

        public string Description;

        public ObjectType Type;

        public ScriptableObject ConfigData;

        public int LimitCount;
    }
}
