/*
 * Login contract: automatic login, name and password login, and a platform callback carrying a
 * status code.
 */
namespace Script.Module.Account
{
    /// <summary>
    /// 登陆功能相关
    /// </summary>
    public interface ILoginHandler
    {
        void AutoLogin();
        void LoginCallback(string platform, int stCode, AuthCallbackMsg message);
        void Login(string name, string password);
    }
}
