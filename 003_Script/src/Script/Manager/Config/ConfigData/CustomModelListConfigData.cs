/*
 * Holds the full custom model list and, in OnAfterDeserialize, splits it into per-type lists and
 * an id lookup. The getters return those cached list instances directly, so callers share them,
 * and results reflect only the last OnAfterDeserialize run.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Manager.Config.ConfigData {
    public class CustomModelListConfigData : ConfigObject {
        public List<CustomModelItem> datas = new List<CustomModelItem>();

        private List<CustomModelItem> physicsData = new List<CustomModelItem>();
        private List<CustomModelItem> decorteData = new List<CustomModelItem>();
        private List<CustomModelItem> bossData = new List<CustomModelItem>();
        private Dictionary<int, CustomModelItem> DataDic = new Dictionary<int, CustomModelItem>();

        public override void OnAfterDeserialize() {
            base.OnAfterDeserialize();

            // All caches are cleared first so that a repeated deserialization does not append
            // duplicates to the typed lists.
            physicsData.Clear();
            decorteData.Clear();
            bossData.Clear();
            DataDic.Clear();
            foreach (var data in datas) {
                // Items whose type is not Physics, Decorte or Boss go into no typed list but are
                // still indexed by id below.
                switch (data.type) {
                    case ModelType.Physics:
                        physicsData.Add(data);
                        break;
                    case ModelType.Decorte:
                        decorteData.Add(data);
                        break;
                    case ModelType.Boss:
                        bossData.Add(data);
                        break;
                }

                // The first item with a given id wins; later duplicates are skipped instead of
                // throwing.
                if (!DataDic.ContainsKey(data.id)) {
                    DataDic.Add(data.id, data);
                }
            }
        }

        public List<CustomModelItem> GetPhysicsData() {
            return physicsData;
        }

        public List<CustomModelItem> GetDecorteData() {
            return decorteData;
        }

        public List<CustomModelItem> GetBossData() {
            return bossData;
        }

        /// <summary>
        /// Returns null for an unknown id.
        /// </summary>
        public CustomModelItem GetDataById(int id) {
            if (DataDic.ContainsKey(id)) {
                return DataDic[id];
            }
            return null;
        }
    }
}
