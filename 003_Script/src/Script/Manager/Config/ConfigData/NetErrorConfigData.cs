/*
 * Maps network error codes to their translation-key entries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Script.Manager.Config.ConfigData {
    public class NetErrorConfigData : ConfigObject {
        [SerializeField] public List<NetErrorData> ErrorDataList = new List<NetErrorData>();
        private Dictionary<int, NetErrorData> ErrorDictionary;

        public override void OnAfterDeserialize() {
            base.OnAfterDeserialize();
            // The dictionary exists only after this runs, so a GetErrorData call made earlier
            // throws; a duplicate ErrorCode in the list throws on Add.
            ErrorDictionary = new Dictionary<int, NetErrorData>();
            foreach (var errorData in ErrorDataList) {
                ErrorDictionary.Add(errorData.ErrorCode, errorData);
            }
        }

        /// <summary>
        /// Returns null for an unknown code.
        /// </summary>
        public NetErrorData GetErrorData(int errorCode) {
            NetErrorData result = null;
            ErrorDictionary.TryGetValue(errorCode, out result);
            return result;
        }
    }
}
