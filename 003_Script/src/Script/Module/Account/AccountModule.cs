using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Net;
using Script.Net;
using System;
using System.Collections.Generic;
using System.Globalization;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.Assertions;
using Script.Module.Resource;

namespace Script.Module.Account
{
    public class AccountInfo
    {
        /// <summary>
        /// 账号名
        /// </summary>
        public string Id;
        /// <summary>
        /// index
        /// </summary>
        public long Index;

        /// <summary>
        /// 登陆token（未登陆为空）
        /// </summary>
        public string Token;

        public string Password;
        public string JSession;

        /// <summary>
        /// 账号登录类型
        /// </summary>
        public AccountLoginType LoginType;
        public string aSkin;
        public string bSkin;
        public string phone;
        public string email;
        public int cert; //1为绑定
        // 玩家数据
        public Script.Net.RoleData roleData;
    }
    public class DeviceInfo
    {
        public string platform;
        public string information;
        public string country; //地区
        public string device;   //设备信息
        public string deviceId; //设备Uid
    }

    public class AccountModule : GameModuleBase, INetCallbackHandler
    {
        /// <summary>
        /// 由于统一使用重新登录的方式，重新登录是免密登录，所以必须缓存最后一次登录的数据
        /// </summary>
        private AuthCallbackMsg lastLoginMsg = null;
        private int _reloginCount = 0;
        private RegisterRequest _registerRequest;
        private UpdatePlayerRequest _updatePlayerRequest;
        private GetLikeRequest _getlikeRequest;
        private int _gameId = 1;
        public event Action LogoutEvent;

        public event Action LoginSuccessedEvent;

        public event Action<int, string> LoginFailedEvent;

        public event Action ReloginSuccessEvent;

        public event Action ReloginFailedEvent;

        public event Action RegisterSuccessEvent;

        public event Action<string> RegisterFailedEvent;

        /// <summary>
        /// 修改失败
        /// </summary>
        public event Action<int, string> UpdatePlayerFailedEvent;

        public event Action<AccountInfo> UpdatePlayerSuccessEvent;

        public AccountInfo CurrentAccount { get; set; }

        public event Action<int> GetLikeFailedEvent;
        public event Action<Net.GetLikeCallbackMessage> GetLikeSuccessEvent;

        private bool _isReloginning = false;
        /// <summary>
        /// 用户是否登录成功
        /// 仅代表接收到服务器的登录消息返回了
        /// </summary>
        public bool HasLogin { get; private set; } = false;

        AccountRegisterType accountRegisterType = AccountRegisterType.Acctount;//此条件判据仅用于，调注册协议7503时，该协议需修改的参数不同，依顺序为：账号、手机号、邮箱
        public AccountModule()
        {
            GetManager<NetManager>().RegisterHandler(this);
            producerLevelHander.OnSuccessEvent += msg =>
            {
                OnProducerLevelSuccess?.Invoke(msg);
            };
        }

        public void SetLevel(int level)
        {
            if (CurrentAccount != null)
            {
                int oldVal = CurrentAccount.roleData.level;
                CurrentAccount.roleData.level = level;
                if (oldVal != level)
                {
                    _gameManager.GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(new Events.LevelUpEvent("LevelUpEvent.Show", new Events.LevelUpData() { Type = Events.LevelUpType.None, OldLevel = oldVal, NewLevel = level }));
                }
            }
        }

        public void SetExp(int exp)
        {
            if (CurrentAccount != null)
            {
                int oldVal = CurrentAccount.roleData.exp;
                CurrentAccount.roleData.exp = exp;
                if (oldVal != exp)
                {
                    _gameManager.GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(new Events.AttrChangedEvent(AttrType.Exp, oldVal, exp));
                }
            }
        }

        public void ChangeExp(int exp)
        {
            if (CurrentAccount != null)
            {
                int oldVal = CurrentAccount.roleData.exp;
                CurrentAccount.roleData.exp += exp;
                if (oldVal != CurrentAccount.roleData.exp)
                {
                    _gameManager.GetApplication().AppUiCanvas.GetUiEventCenter().DispatchEvent(new Events.AttrChangedEvent(AttrType.Exp, oldVal, CurrentAccount.roleData.exp));
                }
            }
        }

        public string GetId()
        {
            if (!HasLogin)
            {
                return "";
            }
            return CurrentAccount.Id;
        }

        public long GetIndex()
        {
            if (!HasLogin)
            {
                return 0;
            }
            return CurrentAccount.Index;
        }

        public string GetJSession()
        {
            if (!HasLogin)
            {
                return "";
            }
            return CurrentAccount.JSession;
        }

        public string GetNickName()
        {
            if (!HasLogin)
            {
                return "";
            } 
            if (CurrentAccount.roleData!=null && !string.IsNullOrEmpty(CurrentAccount.roleData.nickName))
            {
                return CurrentAccount.roleData.nickName;
            }
            return CurrentAccount.Index.ToString();
        }

        public string GetSignature()
        {
            if (HasLogin && CurrentAccount.roleData != null)
            {
                return CurrentAccount.roleData.desc;
            }
            return "";
        }

        public int GetBoard()
        {
            if (HasLogin && CurrentAccount.roleData != null)
            {
                return CurrentAccount.roleData.board;
            }
            return 0;
        }

        /// <summary>
        /// 游客登录
        /// </summary>
        public void GuestLogin()
        {
            if (HasLogin)
            {
                return;
            }
            //游客登录使用设备id
            CurrentAccount = new AccountInfo();
            CurrentAccount.LoginType = AccountLoginType.Guest;
            CurrentAccount.Id = SystemInfo.deviceUniqueIdentifier;
            LoginSuccessedEvent?.Invoke();

        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        public void Register(string userName, string password)
        {

            if (_registerRequest == null)
            {
                _registerRequest = new RegisterRequest();
                _registerRequest.RegisterSuccessEvent += OnRegisterSuccess;
                _registerRequest.RegisterErrorEvent += OnRegisterError;
            }
            _registerRequest.Send(userName, password);

            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }
        public void Register(string userName, string password,string code, AccountRegisterType registerType)
        {

            if (_registerRequest == null)
            {
                _registerRequest = new RegisterRequest();
                _registerRequest.RegisterSuccessEvent += OnRegisterSuccess;
                _registerRequest.RegisterErrorEvent += OnRegisterError;
            }
            _registerRequest.Send(userName, password,code,registerType);
            accountRegisterType = registerType;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        private void OnNetworkSendError()
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            
            UILogic.Component.Alert.ShowWithKey("net_connect_error");
        }

        private void OnRegisterError(int code)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            RegisterFailedEvent?.Invoke(NetError.GetTranslateErrorMessage(code,"注册失败"));
        }

        private void OnRegisterSuccess(AccountInfo accountInfo)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            CurrentAccount = accountInfo;
            switch (accountRegisterType)
            {
                case AccountRegisterType.Acctount: CurrentAccount.LoginType = AccountLoginType.Registered;break;
                case AccountRegisterType.Telephone: CurrentAccount.LoginType = AccountLoginType.Telephone;break;
                case AccountRegisterType.Email: CurrentAccount.LoginType = AccountLoginType.Email;break;
            }
            CurrentAccount = accountInfo;
            RegisterSuccessEvent?.Invoke();
            Manager.Storage.LocalStorageManager.GetInstance().SetLastLoginType(CurrentAccount.LoginType);
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userName">账户名</param>
        /// <param name="password">密码</param>
        /// <param name="accountLoginType">当前登录类型</param>
        public void Login(string userName, string password, AccountLoginType accountLoginType = AccountLoginType.Registered)
        {
            if (HasLogin)
            {
                return;
            }
            if (!NetManager.GetInstance().IsNetWorkAvailable())
            {
                UILogic.Component.Alert.Show("网络连接不可用", UILogic.Component.AlertShowType.Return);
                UILogic.Component.PromptRotation.Hide();
                return;
            }

            CurrentAccount = new AccountInfo();
            CurrentAccount.Password = password.Trim();
            CurrentAccount.LoginType = accountLoginType;
            //登陆
            DeviceInfo deviceInfo = GetDeviceInformation();
            NetManager.GetInstance().SendCmdRequest(new LoginMessage(userName, password, (int)accountLoginType, deviceInfo.platform, deviceInfo.information, deviceInfo.country));
        }

        public void PlatformLogin(AccountLoginType accountLoginType, AuthCallbackMsg callbackMsg)
        {
            if (HasLogin)
            {
                return;
            }
            if (!NetManager.GetInstance().IsNetWorkAvailable())
            {
                UILogic.Component.Alert.Show("网络连接不可用", UILogic.Component.AlertShowType.Return);
                UILogic.Component.PromptRotation.Hide();
                return;
            }
            //登陆
            DeviceInfo deviceInfo = GetDeviceInformation();
            CurrentAccount = new AccountInfo();
            CurrentAccount.LoginType = accountLoginType;
            NetManager.GetInstance().SendCmdRequest(new LoginMessage((int)accountLoginType, deviceInfo.platform, deviceInfo.information, deviceInfo.country,callbackMsg));
            lastLoginMsg = callbackMsg;
        }
        public static DeviceInfo GetDeviceInformation()
        {
            DeviceInfo deviceInfo = new DeviceInfo();
            string information = "device info:";
            string platform = "Unity Editor";
            string country = RegionInfo.CurrentRegion.ToString();

            deviceInfo.device = string.Format("{0}__{1}__{2}MB__{3}__{4}", SystemInfo.deviceModel, SystemInfo.operatingSystem, SystemInfo.systemMemorySize, SystemInfo.graphicsDeviceName, SystemInfo.graphicsDeviceVersion);
            deviceInfo.deviceId = SystemInfo.deviceUniqueIdentifier;
#if UNITY_ANDROID && !UNITY_EDITOR
              platform = "android";
              country = Script.Mobile.MobileUtils.GetCountryCode();
              information += "device brand:" + Script.Mobile.MobileUtils.GetBrand() + " device model:" + Script.Mobile.MobileUtils.GetModel() + " device ID:" + Script.Mobile.MobileUtils.GetAndroidID();
              deviceInfo.device = Script.Mobile.MobileUtils.GetBrand() + " " + Script.Mobile.MobileUtils.GetModel();
              deviceInfo.deviceId = Script.Mobile.MobileUtils.GetAndroidID();
#endif
            deviceInfo.country = country;
            deviceInfo.platform = platform;
            deviceInfo.information = information;
            return deviceInfo;
        }

        public void Login(int loginTicket)
        {
            if (!NetManager.GetInstance().IsNetWorkAvailable())
            {
                UILogic.Component.Alert.Show("网络连接不可用", UILogic.Component.AlertShowType.Return);
                UILogic.Component.PromptRotation.Hide();
                return;
            }
            CurrentAccount = new AccountInfo();
            //登陆
            DeviceInfo deviceInfo = GetDeviceInformation();
            NetManager.GetInstance().SendCmdRequest(new LoginMessage(loginTicket, deviceInfo.platform, deviceInfo.information, deviceInfo.country));
        }

        private void SetLoginData(LoginCallbackMessage msg)
        {
            CurrentAccount.Id = msg.accName;
            CurrentAccount.Index = msg.accId;
            CurrentAccount.Token = msg.token;
            CurrentAccount.JSession = msg.jsessionid;
            CurrentAccount.aSkin = msg.aSkin;
            CurrentAccount.bSkin = msg.bSkin;
            CurrentAccount.phone = msg.phone;
            CurrentAccount.email = msg.email;
            CurrentAccount.cert = msg.cert;

            //设置默认装扮
            var nudeModeClothes = new int[] {
                520003,// 上衣女
                520006,// 裤子女
                520001,// 上衣
                520004,// 裤子
                520002// 鞋子
            };
            int[] clothes = nudeModeClothes;
            //解析
            if (!string.IsNullOrEmpty(msg.roles.roleEquip))
            {
                var equips = msg.roles.roleEquip.Split(',');
                for (int i = 0; i < equips.Length; i++)
                {
                    int id = int.Parse(equips[i]);
                    PutOnClothesByItemId(id, ref clothes, nudeModeClothes);
                }
            }
            msg.roles.SetRoleEquip(clothes);
      
            CurrentAccount.roleData = msg.roles;
        }

        /// <summary>
        /// 登录成功
        /// </summary>
        /// <param name="msg">登录成功返回消息内容</param>
        private void LoginSuccess(LoginCallbackMessage msg)
        {
            if (HasLogin)
            {
                return;
            }
            _reloginCount = 0;
            HasLogin = true;
            SetLoginData(msg);
            switch (CurrentAccount.LoginType)
            {
                case AccountLoginType.WeChat:
                    lastLoginMsg.access_token = msg.token;
                    lastLoginMsg.refresh_token = msg.refresh_token;
                    lastLoginMsg.openid = msg.openid;
                    lastLoginMsg.unionid = msg.accName;
                    UgcSocial.Instance.RefreshToken(AccountLoginType.WeChat, lastLoginMsg);

                    break;
                case AccountLoginType.PC_WeiChat:
                    lastLoginMsg.access_token = msg.token;
                    lastLoginMsg.refresh_token = msg.refresh_token;
                    lastLoginMsg.code = "";
                    UgcSocial.Instance.RefreshToken(AccountLoginType.PC_WeiChat, lastLoginMsg);
                    break;
                case AccountLoginType.Telephone:
                    Manager.Storage.LocalStorageManager.GetInstance().SetLastLoginAccountId(msg.phone);
                    Manager.Storage.LocalStorageManager.GetInstance().SetLastLoginPassword(CurrentAccount.Password);
                    Manager.Storage.LocalStorageManager.GetInstance().SetLastInternallyLoginType(AccountLoginType.Telephone);
                    break;
                case AccountLoginType.Email:
                    Manager.Storage.LocalStorageManager.GetInstance().SetLastLoginAccountId(msg.email);
                    Manager.Storage.LocalStorageManager.GetInstance().SetLastLoginPassword(CurrentAccount.Password);
                    Manager.Storage.LocalStorageManager.GetInstance().SetLastInternallyLoginType(AccountLoginType.Email);
                    break;
                case AccountLoginType.Registered:
                    Manager.Storage.LocalStorageManager.GetInstance().SetLastLoginAccountId(msg.accName);
                    Manager.Storage.LocalStorageManager.GetInstance().SetLastLoginPassword(CurrentAccount.Password);
                    Manager.Storage.LocalStorageManager.GetInstance().SetLastInternallyLoginType(AccountLoginType.Registered);
                    break;
            }
            Manager.Storage.LocalStorageManager.GetInstance().SetLastLoginType(CurrentAccount.LoginType);
            UILogic.Component.PromptRotation.Hide();
            
            if (_isReloginning)
            {
                UILogic.Common.PromptText.Show("重新登录成功", 0.8f, 3f);
                _isReloginning = false;
                ReloginSuccessEvent?.Invoke();
            }
            else
            {
                if (!string.IsNullOrEmpty(msg.roles.nickName))
                {
                    LoginSuccessedEvent?.Invoke();
                }
                else
                {
                    UILogic.Account.NickNamePanel panel = UgcCore.EventCore.UIEventDispatcher.GetInstance().GetPanel<UILogic.Account.NickNamePanel>();
                    panel.success = LoginSuccessedEvent;
                    panel.Show();
                }
            }
        }


        private void PutOnClothesByItemId(int cId, ref int[] currentClothes, int[] nudeModeClothes)
        {
            List<int> l = new List<int>(currentClothes);
            l.Add(cId);
            currentClothes = l.ToArray();
            int pos = cId % 10;
            foreach (var item in nudeModeClothes)
            {
                int pos1 = item % 10;
                if (pos == pos1)
                {
                    List<int> l1 = new List<int>(currentClothes);
                    l1.Remove(item);
                    currentClothes = l1.ToArray();
                }
            }
        }

        public void Logout()
        {
            HasLogin = false;
            LogoutEvent?.Invoke();
        }

        /// <summary>
        /// 重新登录
        /// </summary>
        public void ReLogin()
        {
            if (_isReloginning)
            {
                return;
            }
            if (_reloginCount >= 3)
            {
                return;
            }
            if (!NetManager.GetInstance().IsNetWorkAvailable())
            {
                UILogic.Common.PromptText.Show("网络连接不可用", 0.5f, 1.5f);
                return;
            }
            if (CurrentAccount == null)
            {
                return;
            }
            HasLogin = false;
            _isReloginning = true;
            //改变的原因是由于免密的情况下，密码无非正式服务器使用明文，密文内容
            //导致重登会被认为是暴力破解，因此采用平台登录进行重连
            //平台的登录方式只要再重新调用平台登录方式而已
            switch (CurrentAccount.LoginType)
            {
                case AccountLoginType.WeChat:
                case AccountLoginType.PC_WeiChat:
                    PlatformLogin(CurrentAccount.LoginType, lastLoginMsg);
                    break;

                default:
                    Login(CurrentAccount.Id, CurrentAccount.Password, AccountLoginType.Registered);
                    break;
            }
            _reloginCount++;
        }

        public CmdId GetCmdId()
        {
            return CmdId.Login;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            if (_isReloginning)
            {        
                    ReloginFailedEvent?.Invoke();
                    _isReloginning = false;
                    return false;
            }
            _isReloginning = false;
            string key = NetError.GetErrorMessageKey(code, "login_failed");
            LoginFailedEvent?.Invoke(code, key);
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            LoginCallbackMessage msg = message.ToObject<LoginCallbackMessage>();
            GetModule<Currency.CurrencyModule>().SetCurrency(Currency.CurrencyType.Coin, msg.money);
            LoginSuccess(msg);
            GetModule<Currency.CurrencyModule>().SetCurrency(Currency.CurrencyType.Diamond, msg.cash);
            GameConfigData.SetUploadFileServer(msg.upURL);
            GameConfigData.SetDownloadFileServer(msg.downURL);
        }

        public void SetPlayerIcon(string icon)
        {
            UpdatePlayer(null, icon, null, null, null);
        }

        public void SetPlayerRole(string roleImg)
        {
            UpdatePlayer(null, null, roleImg, null, null);
        }

        public void SetRoleEquip(string roleEquip)
        {
            UpdatePlayer(null, null, null, null, roleEquip);
        }

        public void SetPlayerName(string name)
        {
            UpdatePlayer(name, null, null, null, null);
        }

        public void SetPlayerSign(string sign)
        {
            UpdatePlayer(null, null, null, sign, null);
        }

        public void UpdatePlayer(string nickName = null, string icon = null, string roleImg = null, string desc = null ,string roleEquip=null)
        {
            if (_updatePlayerRequest == null)
            {
                _updatePlayerRequest = new UpdatePlayerRequest();
                _updatePlayerRequest.OnSuccessEvent += OnUpdatePlayerSuccess;
                _updatePlayerRequest.OnErrorEvent += OnUpdatePlayerError;
            }
            _updatePlayerRequest.Send(icon, roleImg, nickName, desc,roleEquip);
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        /// <summary>
        /// 设置编辑状态
        /// </summary>
        /// <param name="board"></param>
        public void SetPlayerBoard(int board)
        {
            if (_updatePlayerRequest == null)
            {
                _updatePlayerRequest = new UpdatePlayerRequest();
                _updatePlayerRequest.OnSuccessEvent += OnUpdatePlayerSuccess;
                _updatePlayerRequest.OnErrorEvent += OnUpdatePlayerError;
            }
            _updatePlayerRequest.SendBoard(board);
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        private void OnUpdatePlayerSuccess(JObject msg)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            JToken jpair = null;
            if (msg.TryGetValue("nickName", out jpair))
            {
                CurrentAccount.roleData.nickName = jpair.Value<string>();
            }
            if (msg.TryGetValue("icon", out jpair))
            {
                CurrentAccount.roleData.icon = jpair.Value<string>();
            }
            if (msg.TryGetValue("roleImg", out jpair))
            {
                CurrentAccount.roleData.roleImg = jpair.Value<string>();
            }
            if (msg.TryGetValue("desc", out jpair))
            {
                CurrentAccount.roleData.desc = jpair.Value<string>();
            }
            if (msg.TryGetValue("board", out jpair))
            {
                CurrentAccount.roleData.board = jpair.Value<int>();
            }
            UpdatePlayerSuccessEvent?.Invoke(CurrentAccount);
        }
        public void GetLike()
        {
            if (_getlikeRequest == null)
            {
                _getlikeRequest = new GetLikeRequest();
                _getlikeRequest.OnSuccessEvent += OnGetLikeSuccess;
                _getlikeRequest.OnErrorEvent += OnGetLikeError;
            }
            _getlikeRequest.Send();
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }
        private void OnGetLikeSuccess(GetLikeCallbackMessage msg)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            GetLikeSuccessEvent?.Invoke(msg);
        }

        private void OnUpdatePlayerError(int code, string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            UpdatePlayerFailedEvent?.Invoke(code, error);
        }
        private void OnGetLikeError(int code,string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            GetLikeFailedEvent?.Invoke(code);
        }
        public event Action<ProducerLevelDataCallbackMessage> OnProducerLevelSuccess;
        NetResponseHandler<ProducerLevelDataCallbackMessage> producerLevelHander = new NetResponseHandler<ProducerLevelDataCallbackMessage>(CmdId.ProducerLevel);
    }
}
