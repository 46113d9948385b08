/*
 * Indexes emitter UI rows by their string ResourceId rather than by the int Id. GetData returns
 * null for an unknown key.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Config.ConfigData;
using UnityEngine;

namespace Script.Config.ConfigData
{
    /// <summary>
    /// 发射台 数据表
    /// </summary>
    public class EmitterUIConfigData : ConfigObject
    {
        public List<EmitterUIData> datas;
        private Dictionary<string, EmitterUIData> dic;

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();
            // The index is recreated on each call, so it reflects only the current list. For a
            // repeated ResourceId, the first row wins.
            dic = new Dictionary<string, EmitterUIData>();
            foreach (EmitterUIData item in datas)
            {
                if(!dic.ContainsKey(item.ResourceId))
                {
                    dic.Add(item.ResourceId, item);
                }
            }
        }

        public EmitterUIData GetData(string id)
        {
            if (dic.ContainsKey(id))
            {
                return dic[id];
            }
            return null;
        }
    }

    [Serializable]
    public class EmitterUIData
    {
        public int Id;
        public string ResourceId;
        public string Path;
        public string Info;
    }
}
