using System.Collections.Generic;
using UnityEngine;

namespace Script.Config.ConfigData
{
    public class MusicCopyrightConfigData : Manager.Config.ConfigData.ConfigObject
    {
        private Dictionary<string, MusicCopyright> Dics = new Dictionary<string, MusicCopyright>();

        public List<MusicCopyright> datas;

        public override void OnAfterDeserialize()
        {
            base.OnAfterDeserialize();

            foreach (var data in datas)
            {
                if (!Dics.ContainsKey(data.Name))
                {
                    Dics.Add(data.Name, data);
                }
            }
        }

        /// <summary>
        /// Matching uses the dictionary's default string comparison, which is exact and
        /// case-sensitive. Unknown names return null, and a null name makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public MusicCopyright GetData(string name)
        {
            if (Dics.ContainsKey(name))
            {
                return Dics[name];
            }
            return null;
        }
    }

    [System.Serializable]
    public class MusicCopyright
    {
        public string Name;
        public string Copyright;
        public bool IsShow;
    }
}
