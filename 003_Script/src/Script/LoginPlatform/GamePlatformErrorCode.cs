using Script.Events;
using Newtonsoft.Json.Linq;

namespace Script.LoginPlatform
{
    /// <summary>
    /// None is -1, not 0, so an unset code (0) is neither "no error" nor a defined error.
    /// </summary>
    public enum GamePlatformErrorCode
    {
        /// <summary>
        /// 无错误
        /// </summary>
        None = -1,

        /// <summary>
        /// 平台没有初始化
        /// </summary>
        NotInited = 1,

        /// <summary>
        /// 用户未登陆
        /// </summary>
        UserNotLogin = 2,

        /// <summary>
        /// 应用没有安装
        /// </summary>
        AppNotInstall = 3
    }
}
