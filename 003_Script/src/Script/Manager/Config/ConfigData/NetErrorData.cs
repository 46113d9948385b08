/*
 * Serializable pair linking a network error code to a translation key.
 */
using UnityEngine;

namespace Script.Manager.Config.ConfigData {
    [System.Serializable]
    public class NetErrorData {
        public int ErrorCode;
        public string TranslateKey;
    }
}
