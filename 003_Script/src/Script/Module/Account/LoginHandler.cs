/*
 * Routes a login request by type. The types that set isThirdLogin are authorized through UgcSocial
 * and finished in LoginCallback. The other types call AccountModule.Login directly. AutoLogin
 * replays the last saved account id, password and login type from LocalStorageManager for the
 * direct path. onSuccess and onFail are raised only from LoginCallback.
 */
using Script.Manager;
using Script.Manager.Config;
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Manager.Storage;
using Script.UILogic.Component;
using UgcCore;
using UnityEngine;
using LocalStorageManager = Script.Manager.Storage.LocalStorageManager;

namespace Script.Module.Account
{
    public class LoginHandler : ILoginHandler
    {
        private AccountLoginType loginType;
        private bool isThirdLogin;

        

        public void AutoLogin()
        {
            if (isThirdLogin)
            {
                // The result arrives asynchronously in LoginCallback, not as a return value here.
                UgcSocial.Instance.Authorize(loginType, LoginCallback);
            }
            else
            {
                string username = LocalStorageManager.GetInstance().GetLastLoginAccountId();
                string password =  LocalStorageManager.GetInstance().GetLastLoginPassword();
                var lastLoginType = LocalStorageManager.GetInstance().GetLastLoginType();
                
                // Uses the saved login type rather than this handler's loginType.
                GameManager.GetInstance().GetModule<AccountModule>().Login(username, password, lastLoginType);
            }
           
        }

        public void LoginCallback(string platform, int stCode, AuthCallbackMsg message)
        {
            // Status 0 counts as success, and the platform login then uses this handler's
            // loginType. Any other code is passed to onFail.
            if (stCode == 0)
            {
                GameManager.GetInstance().GetModule<AccountModule>().PlatformLogin(loginType,message);
                onSuccess?.Invoke();
            }
            else
            {
                onFail?.Invoke(stCode);
            }
        }

        public global::System.Action onSuccess;
        public global::System.Action<int> onFail;

        /// <summary>
        /// 登录
        /// </summary>
        public void Login(string name = "", string password = "")
        {
            // For third-party types the name and password arguments are ignored.
            if (isThirdLogin)
            {
                AutoLogin();
            }
            else
            {
                GameManager.GetInstance().GetModule<AccountModule>().Login(name, password,loginType);
            }
        }

        /// <summary>
        /// Types not listed in the switch leave isThirdLogin false, so they take the direct account
        /// path.
        /// </summary>
        public LoginHandler(AccountLoginType loginType)
        {
            this.loginType = loginType;
            switch (loginType)
            {
                case AccountLoginType.WeChat:
                case AccountLoginType.PC_WeiChat:
                case AccountLoginType.PC_QQ:
                case AccountLoginType.QQ:
                    isThirdLogin = true;
                    break;
                case AccountLoginType.Registered:
                case AccountLoginType.Telephone:
                case AccountLoginType.Email:
                    isThirdLogin = false;
                    break;
            }
        }
    }
}
