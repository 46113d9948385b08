#if UNITY_ANDROID

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using AOT;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Script.Module.Account;

public class UgcSocial : MonoBehaviour
{
    static int doUpdate = 16;
    static AndroidJavaClass SocialSDK = new AndroidJavaClass("com.bravero.social.UgcSocial");
    static AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
    static string appKey = null;

    public delegate void AuthDelegate(string platform, int stCode, AuthCallbackMsg message);
    public delegate void ShareDelegate(string platform, int stCode, string errorMsg);
    public delegate void ShareBoardDismissDelegate();

    public delegate void AuthHandler(string platform, int stCode, string key, string value);

    [DllImport("__Internal", EntryPoint = "authorize")]
    private static extern void authorize(string platform, AuthHandler callback);

    [DllImport("__Internal", EntryPoint = "getUserInfo")]
    private static extern void getUserInfo(string platform, AuthHandler callback);

    [DllImport("__Internal", EntryPoint = "delAuth")]
    private static extern void delAuth(string platform);

    [DllImport("__Internal", EntryPoint = "delAllAuth")]
    private static extern void delAllAuth();

    [DllImport("__Internal", EntryPoint = "isAuthorized")]
    private static extern bool isAuthorized(string platform);

    [DllImport("__Internal", EntryPoint = "directShare")]
    private static extern void directShare(string text, string imagePath, string title, string targeturl, string platform, ShareDelegate callback);

    [DllImport("__Internal", EntryPoint = "refreshToken")]
    private static extern void refreshToken(string platform, string json);

    #region 接口调用


    #region 授权


    void RequestToken(string msg)
    {
        JObject json = JsonConvert.DeserializeObject<JObject>(msg);
        if (json.TryGetValue("platform", out var platform))
        {
            if (platform.ToString() == ShareName.WeiXin)
            {
                var code = json.GetValue("code").ToString();
            }
        }

    }


    //刷新过期token
    public void RefreshToken(AccountLoginType accountLoginType, AuthCallbackMsg msg)
    {
        switch (accountLoginType)
        {
            case AccountLoginType.QQ:
                RefreshToken("QQ", msg);
                break;
            case AccountLoginType.WeChat:
                RefreshToken(ShareName.WeiXin, msg);
                break;
            case AccountLoginType.PC_WeiChat:
                SaveToken(accountLoginType, JsonConvert.SerializeObject(msg));
                break;
        }
    }

    //刷新过期token
    private void RefreshToken(string platform, AuthCallbackMsg msg)
    {
        string json = JsonConvert.SerializeObject(msg);
        UnityEngine.Debug.LogError("RefreshToken >>> " + platform);
        try
        {
            Run(() =>
            {
                SocialSDK.CallStatic("refreshToken", platform, json);
            });
        }
        catch (AndroidJavaException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    public void Authorize(AccountLoginType accountLoginType, AuthDelegate callback = null)
    {
        switch (accountLoginType)
        {
            case AccountLoginType.PC_QQ:
            case AccountLoginType.QQ:
                Authorize("QQ",callback);
                break;
            case AccountLoginType.PC_WeiChat:
            case AccountLoginType.WeChat:
                Authorize(ShareName.WeiXin, callback);
                break;
        }

      
    }

    private void SaveToken(AccountLoginType loginType, string token)
    {
        switch (loginType)
        {
            case AccountLoginType.PC_QQ:
                PlayerPrefs.SetString("PC_QQ_" + (int)loginType, token);
                break;
            case AccountLoginType.PC_WeiChat:
                PlayerPrefs.SetString("PC_WeiChat_" + (int)loginType, token);
                break;

        }
    }

    /// <summary>
    /// 授权操作
    /// </summary>
    /// <param name="platform">微博：Weibo | QQ：QQ | 微信：WeiXin</param>
    /// <param name="callback">回调委托</param>
    private void Authorize(string platform, AuthDelegate callback = null)
    {
        
        try
        {
            Run(() =>
            {
                AndroidAuthListener listener = new AndroidAuthListener(platform, callback);
                SocialSDK.CallStatic("authorize", activity, platform, listener);
            });
        }
        catch (AndroidJavaException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }
    #endregion

    #region 获取用户信息
    public void SetUnityObject(string name)
    {
        try
        {
            SocialSDK.CallStatic("setUnityObject", name);
        }
        catch (AndroidJavaException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// 获取用户信息
    /// </summary>
    public void GetUserInfo(string platform, AuthDelegate callback = null)
    {
        try
        {
            Run(() =>
            {
                AndroidAuthListener listener = new AndroidAuthListener(platform, callback);
                SocialSDK.CallStatic("getUserInfo", activity, platform, listener);
            });
        }
        catch (AndroidJavaException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }
    #endregion

    public void CancelAllAuth()
    {
        DelAuth("QQ");
        DelAuth("WeiXin");
    }

    /// <summary>
    /// 取消某平台的授权，切换账号时候
    /// </summary>
    private void DelAuth(string platform)
    {
        try
        {
            Run(() =>
            {
                SocialSDK.CallStatic("delAuth", activity, platform);
            });
        }
        catch (AndroidJavaException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// 取消所有平台的授权
    /// </summary>
    private void DelAllAuth(string platform)
    {
        try
        {
            Run(() =>
            {
                SocialSDK.CallStatic("delAllAuth", activity);
            });
        }
        catch (AndroidJavaException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    #region 分享
    /// <summary>
    /// 分享操作，目的是同时分享文字和图片,目前支持微信，微博和QQ
    ///  由于QQ，微博，微信三方分享特性不同，规则如下：
    ///  三方都支持：text，imagePath，且都非空才支持文字+图片分享
    ///  支持单图：微信，微博； 
    ///  支持单文字：QQ，微信， 微博；
    ///  支持文字＋图 ：微信，微博；
    ///  支持链接： QQ，微信;不支持文字 + 链接：微博
    /// </summary>
    /// <param name="shareTarget">微信好友：WeiXin | 微信朋友圈：WeiXinCircle | 微信收藏：WeiXinFavorite | 微博：Weibo | QQ：QQ | QQ空间：QQZone</param>
    /// <param name="text">分享的纯文本内容(可选,根据平台分享规则)</param>
    /// <param name="imagePath">分享的图片本地路径(可选,根据平台分享规则)</param>
    /// <param name="title">网页标题</param>
    /// <param name="targeturl">网页链接</param>
    /// <param name="callback">回调委托</param>
    public void Share(string shareTarget, string text, string imagePath, string title, string targeturl, ShareDelegate callback = null)
    {
        try
        {
            Run(() =>
            {
                AndroidShareListener listener = new AndroidShareListener(shareTarget, callback);
                SocialSDK.CallStatic("share", activity, text, imagePath, title, targeturl, shareTarget, listener);
            });
        }
        catch (AndroidJavaException e)
        {
            UnityEngine.Debug.LogError(e.Message);
        }
    }

    #endregion
    #endregion

    public bool IsAuthorized(string platform)
    {
        return SocialSDK.CallStatic<bool>("isAuthorized", platform);
    }


    Queue<Action> mainQueue = new Queue<Action>();

    private void Update()
    {
        if (mainQueue.Count > 0)
        {
            int i = doUpdate;
            do
            {
                Action item;
                lock (mainQueue)
                {
                    item = mainQueue.Dequeue();
                }
                item?.Invoke();
                i--;
            } while (i > 0 && mainQueue.Count > 0);
        }
    }

    public void MainFunction(Action action)
    {
        lock (mainQueue)
        {
            mainQueue.Enqueue(action);
        }
    }

    public static void RunMain(Action action)
    {
        lock (Instance)
        {
            Instance.MainFunction(action);
        }
    }

    private static void Run(Action action)
    {
        activity.Call("runOnUiThread", new AndroidJavaRunnable(action.Invoke));
    }

    #region callback
    [MonoPInvokeCallbackAttribute(typeof(AuthHandler))]
    private static void AuthCallback(string platform, int stCode, string key, string value)
    {
        UnityEngine.Debug.Log("xxxxxx stCode=" + stCode);
        string[] keyList = key.Split(',');
        string[] valueList = value.Split(',');
        Dictionary<string, string> dict = new Dictionary<string, string>();
        for (int i = 0; i < keyList.Length; i++)
        {
            dict.Add(keyList[i], valueList[i]);
        }
        UnityEngine.Debug.Log("xxxxxx length=" + valueList.Length);

        if (authDelegate != null)
        {
            AuthCallbackMsg authCallbackMsg = JsonConvert.DeserializeObject<AuthCallbackMsg>(JsonConvert.SerializeObject(dict));
            authDelegate(platform, stCode, authCallbackMsg);
        }
    }

    /// <summary>
    /// 分享操作回调
    /// </summary>
    /// <param name="platform">平台名</param>
    /// <param name="stCode">状态码</param>
    [MonoPInvokeCallbackAttribute(typeof(ShareDelegate))]
    private static void ShareCallback(string platform, int stCode, string errorMsg)
    {
        if (shareDelegate != null)
        {
            shareDelegate(platform, stCode, errorMsg);
        }
    }

    [MonoPInvokeCallbackAttribute(typeof(ShareBoardDismissDelegate))]
    private static void ShareBoardCallback()
    {
        if (dismissDelegate != null)
        {
            dismissDelegate();
        }
    }

    static AuthDelegate authDelegate = null;
    static ShareDelegate shareDelegate = null;
    static ShareBoardDismissDelegate dismissDelegate = null;

    class AndroidAuthListener : AndroidJavaProxy
    {
        private string platform;
        private AuthDelegate authCallback = null;
        Dictionary<string, string> data = new Dictionary<string, string>();
        public AndroidAuthListener(string platform, AuthDelegate authCallback) : base("com.bravero.social.UgcPlatformListener")
        {
            this.platform = platform;
            this.authCallback = authCallback;
        }

        public void onComplete(AndroidJavaObject jsonObj)
        {

            RunMain(
                () =>
                {
                    var json = jsonObj.Call<string>("toString");
                    UnityEngine.Debug.LogError($"{platform} >>> onComplete");

                    AuthCallbackMsg authCallbackMsg = JsonConvert.DeserializeObject<AuthCallbackMsg>(json);
                    authCallback?.Invoke(platform, UgcErrorCode.SUCCESS, authCallbackMsg);
                });
        }



        public void onError(int errorCode, string errorMessage)
        {
            RunMain(
                () =>
                {
                    UnityEngine.Debug.LogError($"{platform} >>> onError = {errorCode}, {errorMessage}");

                    data.Clear();

                    data.Add("errorMessage", errorMessage);

                    authCallback?.Invoke(platform, errorCode, new AuthCallbackMsg { errorMessage = errorMessage });
                });
        }

        public void onCancel()
        {
            RunMain(
                () =>
                {
                    UnityEngine.Debug.LogError($"{platform} >>> onCancel");
                    authCallback?.Invoke(platform, UgcErrorCode.CANCAL, new AuthCallbackMsg());
                });
        }
    }

    class AndroidShareListener : AndroidJavaProxy
    {
        private string platform;
        private ShareDelegate shareDelegate = null;
        public AndroidShareListener(string platform, ShareDelegate Delegate) : base("com.bravero.social.UgcPlatformListener")
        {
            this.platform = platform;
            this.shareDelegate = Delegate;
        }

        public void onComplete(AndroidJavaObject jsonObj)
        {


            RunMain(
                () =>
                {
                    var json = jsonObj.Call<string>("toString");
                    UnityEngine.Debug.LogError($"{platform} Share >>> onComplete = {json}");
                    shareDelegate?.Invoke(platform, UgcErrorCode.SUCCESS, json);
                });
        }

        public void onError(int errorCode, string errorMessage)
        {
            RunMain(
                () =>
                {
                    UnityEngine.Debug.LogError($"{platform} Share >>> onError = {errorCode}, {errorMessage}");
                    shareDelegate?.Invoke(platform, errorCode, errorMessage);
                });
        }

        public void onCancel()
        {
            RunMain(
                () =>
                {
                    UnityEngine.Debug.LogError($"{platform} Share >>> onCancel");
                    shareDelegate?.Invoke(platform, UgcErrorCode.CANCAL, string.Empty);
                });
        }
    }

    class AndroidDismissListener : AndroidJavaProxy
    {
        private ShareBoardDismissDelegate shareDelegate = null;
        public AndroidDismissListener(ShareBoardDismissDelegate Delegate) : base("com.umeng.socialsdk.ShareBoardDismissListener")
        {
            this.shareDelegate = Delegate;
        }

        public void onDismiss()
        {
            RunMain(
                () =>
                {
                    shareDelegate();
                });
        }
    }
    #endregion

    private static UgcSocial _Instance;
    public static UgcSocial Instance
    {
        get
        {
            if (_Instance == null)
            {
                GameObject obj = new GameObject("UgcSocial");
                DontDestroyOnLoad(obj);
                _Instance = obj.AddComponent(typeof(UgcSocial)) as UgcSocial;
                _Instance.SetUnityObject((obj).name);
            }
            return _Instance;
        }
    }
}
#endif
