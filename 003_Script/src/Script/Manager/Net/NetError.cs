using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using UnityEngine;

namespace Script.Manager.Net
{
    /// <summary>
    /// Maps server error codes to localized messages through the net_error_code config.
    /// </summary>
    public class NetError
    {
        private static NetErrorConfigData _config;
        /// <summary>
        /// Must run before GetErrorMessageKey; until then _config is null and lookups throw.
        /// </summary>
        public static void Init()
        {
            _config = DataConfigManager.GetInstance().GetConfigData<NetErrorConfigData>("net_error_code");
        }

        /// <summary>
        /// 通过errorMessage拿到相应的翻译，如果不存在返回默认的value
        /// </summary>
        /// <param name="code">error code.</param>
        /// <param name="fallback">If translation for the error could not be found, this value will be returned instead.</param>
        /// <returns>error message based the on param errorMessage, if not exists return the value param</returns>
        public static string GetTranslateErrorMessage(int code, string fallback = "")
        {
            // fallback is used both as the key when the code is unknown and as the returned text
            // when the translation is empty.
            var translation = I2.Loc.LocalizationManager.GetTranslation(GetErrorMessageKey(code, fallback));
            if (!string.IsNullOrEmpty(translation))
            {
                return translation;
            }
            return fallback;
        }

        /// <summary>
        /// 获取错误的key
        /// </summary>
        /// <param name="message">错误信息</param>
        /// <param name="fallbackKey">fallback key</param>
        /// <returns>错误的key</returns>
        public static string GetErrorMessageKey(int message, string fallbackKey = "system_exception")
        {
            var errorData = _config.GetErrorData(message);
            if (errorData != null)
            {
                return errorData.TranslateKey;
            }
            // The default key is used only when called directly; GetTranslateErrorMessage passes
            // its own fallback, so an unknown code gets that fallback.
            return fallbackKey;
        }
    }
}
