//登陆成功之后的回调时存储数据的结构
[UnityEngine.SerializeField]
public class AuthCallbackMsg
{
    public string openid;       //QQ
    public string unionid;      //微信
    public string access_token;
    public string refresh_token;
    public long expires_in;
    public string code;
    public string pf;           //微信
    public string pfkey;        //微信
    /// <summary>
    /// On an auth error only errorMessage is filled in; on cancel every field stays null or 0.
    /// </summary>
    public string errorMessage; //错误信息
}

/// <summary>
/// Platform name strings. WeiXin is also the name the Android social wrapper sends when authorizing
/// for both WeChat login types.
/// </summary>
public class ShareName
{
    public const string QQ = "QQ";
    public const string QQZone = "QQZone";
    public const string WeiXin = "WeiXin";
    public const string WeiXinCircle = "WeiXinCircle";
    public const string WeiXinFavorite = "WeiXinFavorite";
    public const string Weibo = "Weibo";
}
//错误码
public class UgcErrorCode
{
    public const int SUCCESS = 0;
    /// <summary>
    /// Listeners report SUCCESS on completion and CANCAL on cancel, and pass the platform's own
    /// code through unchanged on error.
    /// </summary>
    public const int CANCAL = -1000000;
    public const int UnKnowCode = 2000;
    public const int AuthorizeFailed = 2002;
    public const int ShareFailed = 2003;
    public const int RequestForUserProfileFailed = 2004;
    public const int ShareDataNil = 2005;
    public const int ShareDataTypeIllegal = 2006;
    public const int NotInstall = 2008;
    public const int Platform_NotFound = 2009;

}
