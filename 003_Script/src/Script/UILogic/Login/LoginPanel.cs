/*
 * Drives the login screen. On init it hides itself if the platform is already logged in. Otherwise
 * it wires buttons, input validation and account-module events, then shows once all UI is
 * initialized. Every typed-credential route (registered, telephone, email) and third-party route
 * (QQ, WeChat) first requires the agreement toggle, then calls Login on a cached LoginHandler
 * keyed by AccountLoginType. currentLoginType is the shared state: clicks set it, CheckAutoLogin
 * restores it from local storage, and the login, register and failure handlers branch on it.
 */
using System.Collections.Generic;
using Script.LoginPlatform;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using Script.Manager.Storage;
using Script.Module.Account;
using Script.Module.UI;
using Script.UILogic.Component;
using Script.UILogic.Common;
using Script.Version;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Login
{
    using Config.ConfigData;
    using Events;
    using UgcCore.Utils;

    public class LoginPanel : CommonPanel
    {
        public Button LoginBtn;
        public InputField UserName;
        public InputField Password;
        public Image Waiting;
        public Image Timeout;
        public Button TimeoutBtn;
        public Button GuestLoginBtn;
        public Button RegisterBtn;
        public UText Info;
        public Text VersionText;
        public Button qqLoginBtn;
        public Button weChatLoginBtn;
        public Button telephoneLoginBtn;
        public Button emailLoginBtn;
        public Button intranetLoginBtn;
        public GameObject internterLoginPanrent;
        public GameObject thirdLoginPanrent;
        public UText userPlaceholder;
        public Toggle userAgreementToggle;
        public Button userAgreementLinkBtn;

        /// <summary>
        /// Null means no route has been picked yet; OnLogin then treats it as Telephone.
        /// </summary>
        private AccountLoginType currentLoginType = AccountLoginType.Null;
        /// <summary>
        /// One LoginHandler per login type, created lazily on first use and reused by later logins
        /// and auto-logins of the same type.
        /// </summary>
        private Dictionary<AccountLoginType, LoginHandler> loginDic=new Dictionary<AccountLoginType, LoginHandler>();
        protected override void OnInited()
        {
            base.OnInited();
            // When the platform is already logged in, the panel hides and returns here, so none of
            // the listeners or event subscriptions below are added.
            if (GamePlatform.IsPlatformLogined)
            {
                Hide();
                return;
            }
            HideError();
            // The toggle starts from the stored preference, which reads as agreed when nothing has
            // been saved yet.
            userAgreementToggle.isOn = GetUserAgreement();
            userAgreementToggle.onValueChanged.AddListener(OnUserAgreement);
            userAgreementLinkBtn.onClick.AddListener(OnLick);
            TimeoutBtn.onClick.AddListener(OnReturn);
            LoginBtn.onClick.AddListener(OnLogin);
            GuestLoginBtn.onClick.AddListener(OnGuestLogin);
            RegisterBtn.onClick.AddListener(OnRegister);
            // Password characters are filtered by the same rule as usernames; see OnValidateUser.
            Password.onValidateInput = OnValidateUser;
            // Show may run here, and through OnShow can start an auto-login before the following
            // lines hide Waiting and subscribe to the account events.
            RegiseterLogin();
            Waiting.gameObject.SetActive(false);
            _gameManager.GetModule<AccountModule>().LogoutEvent += OnLogout;
            _gameManager.GetModule<AccountModule>().LoginSuccessedEvent += OnLoginSuccess;
            _gameManager.GetModule<AccountModule>().LoginFailedEvent += OnLoginFailed;
            _gameManager.GetModule<AccountModule>().RegisterSuccessEvent += OnRegisterSuccess;
            _gameManager.GetModule<AccountModule>().ReloginFailedEvent += OnReloginFailed;
            thirdLoginPanrent.SetActive(true);
            internterLoginPanrent.SetActive(true);
            qqLoginBtn.onClick.AddListener(OnQQLogin);
            weChatLoginBtn.onClick.AddListener(OnWeChatLogin);
            telephoneLoginBtn.onClick.AddListener(OnTelephoneLogin);
            emailLoginBtn.onClick.AddListener(OnEmailLogin);
            intranetLoginBtn.onClick.AddListener(OnShowRegisterLogin);
            // This subscription is removed only in OnLoginSuccess.
            NetManager.GetInstance().NetworkSendErrorEvent += OnSendDataError;
        }

        /// <summary>
        /// A failed relogin brings the panel back so the user can log in by hand.
        /// </summary>
        private void OnReloginFailed()
        {
            Show();
        }

        /// <summary>
        /// Tab moves focus between the two fields in either direction; nothing happens when neither
        /// field has focus.
        /// </summary>
        private void GetTabDown()
        {
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                if (UserName.isFocused)
                {
                    Password.Select();
                }
                else if (Password.isFocused)
                {
                    UserName.Select();
                }
            }
        }

        /// <summary>
        /// Checks only the current frame for Return or keypad Enter, so it must be called every
        /// frame to catch the press, which then submits through OnLogin.
        /// </summary>
        public void GetEnterDown()
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnLogin();
            }
        }

        /// <summary>
        /// On a network send error, hides the spinner, re-enables login and register, and shows a
        /// connection-failure alert the user dismisses.
        /// </summary>
        private void OnSendDataError()
        {
            PromptRotation.Hide();
            LoginBtn.enabled = true;
            RegisterBtn.enabled = true;
            Alert.ShowWithKey("net_connect_fail", AlertShowType.Return);
        }


        /// <summary>
        /// Opens the user agreement page in the external browser.
        /// </summary>
        private void OnLick()
        {
            Application.OpenURL("http://www.agreement-site.example/br/web/user_agreement?language=zh");
        }


        /// <summary>
        /// The choice is stored as an int; any value other than 0 means agreed, and a missing key
        /// defaults to 1.
        /// </summary>
        private bool GetUserAgreement()
        {
            return PlayerPrefs.GetInt("UserPrivacyAgreement", 1) == 0 ? false : true;
        }

        /// <summary>
        /// Writes 1 or 0 so that GetUserAgreement reads back the same choice.
        /// </summary>
        private void SetUserAgreement(bool isAgreement)
        {
            if (isAgreement)
            {
                PlayerPrefs.SetInt("UserPrivacyAgreement", 1);
            }
            else
            {
                PlayerPrefs.SetInt("UserPrivacyAgreement", 0);
            }
        }

        /// <summary>
        /// Each toggle change is persisted immediately.
        /// </summary>
        private void OnUserAgreement(bool arg0)
        {
            SetUserAgreement(arg0);
        }

        /// <summary>
        /// Gate checked by the register path and by both the typed-credential and third-party login
        /// paths; when unticked it shows an alert asking the user to tick the agreement and returns
        /// false.
        /// </summary>
        private bool IsAgreeUserAgreement()
        {
            if (userAgreementToggle.isOn)
            {
                return true;
            }

            Alert.Show("请勾选下方的服务协议，即可登录游戏");
            return false;
        }

        /// <summary>
        /// Switches to registered-account mode: hides the third-party panel, uses a standard text
        /// username filtered by OnValidateUser, and prefills saved credentials only if the last
        /// internal login was also Registered.
        /// </summary>
        private void OnShowRegisterLogin()
        {
            intranetLoginBtn.gameObject.SetActive(false);

            thirdLoginPanrent.SetActive(false);
            internterLoginPanrent.SetActive(true);
            userPlaceholder.SetTerm("login_user_name");
            currentLoginType = AccountLoginType.Registered;
            UserName.onValidateInput = OnValidateUser;
            UserName.contentType = InputField.ContentType.Standard;
            if (LocalStorageManager.GetInstance().GetLastInternallyLoginType() == AccountLoginType.Registered)
            {
                UserName.text = LocalStorageManager.GetInstance().GetLastLoginAccountId();
                Password.text = LocalStorageManager.GetInstance().GetLastLoginPassword();
            }

            bPressBuiltInNet = true;
        }

        private bool bPressBuiltInNet = false;

        /// <summary>
        /// Same as OnEmailLogin except that the placeholder term is left unchanged.
        /// </summary>
        private void OnTelephoneAndEmailLogin()
        {
            OnInternallyLoginClick(AccountLoginType.Email);
            UserName.onValidateInput = null;
            UserName.contentType = InputField.ContentType.EmailAddress;
        }

        /// <summary>
        /// Telephone usernames are restricted to integer digits and also pass through
        /// OnValidateUser.
        /// </summary>
        private void OnTelephoneLogin()
        {
            userPlaceholder.SetTerm("login_user_telephone");
            OnInternallyLoginClick(AccountLoginType.Telephone);
            UserName.onValidateInput = OnValidateUser;
            UserName.contentType = InputField.ContentType.IntegerNumber;
        }

        /// <summary>
        /// Email clears the username validator so the address is not filtered by the username rule,
        /// and switches the field to email content type.
        /// </summary>
        private void OnEmailLogin()
        {
            userPlaceholder.SetTerm("register_info_email");
            OnInternallyLoginClick(AccountLoginType.Email);
            UserName.onValidateInput = null;
            UserName.contentType = InputField.ContentType.EmailAddress;
        }

        /// <summary>
        /// Shared view switch for the typed-credential routes; it only records the type and toggles
        /// panels, so callers set the input rules afterwards.
        /// </summary>
        private void OnInternallyLoginClick(AccountLoginType loginType)
        {
            thirdLoginPanrent.SetActive(false);
            internterLoginPanrent.SetActive(true);
            intranetLoginBtn.gameObject.SetActive(false);
            currentLoginType = loginType;
        }

        /// <summary>
        /// Checks run in order: agreement, non-empty fields, network. The spinner is shown and the
        /// handler called only after all three pass.
        /// </summary>
        private void OnInternallyLogin(AccountLoginType loginType)
        {
            if (!IsAgreeUserAgreement())
            {
                return;
            }
            if (string.IsNullOrEmpty(UserName.text) || string.IsNullOrEmpty(Password.text))
            {
                Alert.ShowWithKey("用户名或者密码是空", AlertShowType.Return);
                return;
            }
            if (!NetManager.GetInstance().IsNetWorkAvailable())
            {
                Alert.Show("网络连接不可用", AlertShowType.Return);
                PromptRotation.Hide();
                return;
            }
            PromptRotation.Show();
            if (loginDic.ContainsKey(loginType) == false)
            {
                loginDic.Add(loginType, new LoginHandler(loginType));
            }

            // Surrounding spaces are trimmed before sending, e.g. " 138 " becomes "138".
            loginDic[loginType].Login(UserName.text.Trim(), Password.text.Trim());
        }

        /// <summary>
        /// Third-party routes skip the credential checks and pass empty strings to the handler, and
        /// unlike the typed route they do not show the spinner here.
        /// </summary>
        private void OnThridLogin(AccountLoginType loginType)
        {
            if (!IsAgreeUserAgreement())
            {
                return;
            }

            if (!NetManager.GetInstance().IsNetWorkAvailable())
            {
                Alert.Show("网络连接不可用", AlertShowType.Return);
                PromptRotation.Hide();
                return;
            }

            if (loginDic.ContainsKey(loginType) == false)
            {
                loginDic.Add(loginType, new LoginHandler(loginType));
            }

            loginDic[loginType].Login("", "");
        }

        private void OnQQLogin()
        {
            OnThridLogin(AccountLoginType.QQ);
        }

        private void OnWeChatLogin()
        {
            OnThridLogin(AccountLoginType.WeChat);
        }


        /// <summary>
        /// Returning false reports that this panel does not handle the key.
        /// </summary>
        public override bool OnKeyDown(string keyString)
        {
            return false;
        }

        /// <summary>
        /// Returning false reports that this panel does not handle the key.
        /// </summary>
        public override bool OnKeyUp(string keyString)
        {
            return false;
        }

        /// <summary>
        /// Accepts the character only if the current text with it appended still matches
        /// AccountUtil.IsUserNameMatch; returning '\0' drops the keystroke. charIndex is not used,
        /// so a mid-text insertion is checked as if appended.
        /// </summary>
        private char OnValidateUser(string text, int charIndex, char addedChar)
        {
            if (AccountUtil.IsUserNameMatch(text + addedChar))
            {
                return addedChar;
            }

            return '\0';
        }

        /// <summary>
        /// In Registered mode, dispatches account_register_event through the UI event center. In
        /// any other mode, deactivates this panel and opens RegisterPhonePanel in Register mode.
        /// </summary>
        private void OnRegister()
        {
            if (!IsAgreeUserAgreement())
            {
                return;
            }
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            if (currentLoginType == AccountLoginType.Registered)
            {
                _uiEventCenter.DispatchEvent(new AccountEvent("account_register_event"));
            }
            else
            {
                gameObject.SetActive(false);
                UIEventDispatcher.GetInstance().GetPanel<RegisterPhonePanel>().Show(RegisterPanelType.Register);
            }
          
        }

        /// <summary>
        /// After registering, logs in straight away with the new account, using phone or email as
        /// the identifier for those types. Any other type, including Null, logs in as Registered
        /// with the account Id.
        /// </summary>
        private void OnRegisterSuccess()
        {
            switch (currentLoginType)
            {
                case AccountLoginType.Telephone:
                    _gameManager.GetModule<AccountModule>().Login(
                        _gameManager.GetModule<AccountModule>().CurrentAccount.phone,
                        _gameManager.GetModule<AccountModule>().CurrentAccount.Password,
                        AccountLoginType.Telephone
                    );
                    break;
                case AccountLoginType.Email:
                    _gameManager.GetModule<AccountModule>().Login(
                        _gameManager.GetModule<AccountModule>().CurrentAccount.email,
                        _gameManager.GetModule<AccountModule>().CurrentAccount.Password,
                        AccountLoginType.Email
                    );
                    break;
                default:
                    _gameManager.GetModule<AccountModule>().Login(
                        _gameManager.GetModule<AccountModule>().CurrentAccount.Id,
                        _gameManager.GetModule<AccountModule>().CurrentAccount.Password,
                        AccountLoginType.Registered
                    );
                    break;
            }
        }

        /// <summary>
        /// The panel hides before the guest request is made; it reappears only through the event
        /// handlers that call Show.
        /// </summary>
        private void OnGuestLogin()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            Hide();
            _gameManager.GetModule<AccountModule>().GuestLogin();
        }

        /// <summary>
        /// Full reset: empties both fields, clears both stored login types and cancels social auth
        /// through ClearAccountInfo, so the next CheckAutoLogin takes the manual-entry path.
        /// </summary>
        public void ClearAllInfo()
        {
            UserName.text = "";
            Password.text = "";
            ClearAccountInfo();
            LocalStorageManager.GetInstance().SetLastInternallyLoginType(AccountLoginType.Null);
            LocalStorageManager.GetInstance().SetLastLoginType(AccountLoginType.Null);
            currentLoginType = AccountLoginType.Null;
        }

        /// <summary>
        /// Lighter reset: keeps the typed text and the last internal login type, and clears only
        /// the last login type so no auto-login follows. It then cancels all social auth.
        /// </summary>
        public void ClearAccountInfo()
        {
            UserName.contentType = InputField.ContentType.Standard;
            currentLoginType = AccountLoginType.Null;
            LocalStorageManager.GetInstance().SetLastLoginType(currentLoginType);

            UgcSocial.Instance.CancelAllAuth();
        }

        /// <summary>
        /// Each show hides the intranet button again, refreshes the version label from the local
        /// version, and then tries auto-login.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            HideError();
            intranetLoginBtn.gameObject.SetActive(false);
            VersionText.text = GameVersion.LocalVersion.ToString();
            CheckAutoLogin();
        }

        /// <summary>
        /// Nothing happens when the agreement is unticked. If the last login was Guest or Null,
        /// both panels are shown and the fields are prefilled only when the last internal login was
        /// Email or Telephone. Any other stored type is auto-logged in through its cached handler
        /// while the spinner shows.
        /// </summary>
        private void CheckAutoLogin()
        {
            if (!userAgreementToggle.isOn)
            {
                return;
            }
            currentLoginType = LocalStorageManager.GetInstance().GetLastLoginType();
            switch (currentLoginType)
            {
                case AccountLoginType.Guest:
                case AccountLoginType.Null:
                    thirdLoginPanrent.SetActive(true);
                    internterLoginPanrent.SetActive(true);
                    switch (LocalStorageManager.GetInstance().GetLastInternallyLoginType())
                    {
                        case AccountLoginType.Email:
                        case AccountLoginType.Telephone:
                            UserName.text = LocalStorageManager.GetInstance().GetLastLoginAccountId();
                            Password.text = LocalStorageManager.GetInstance().GetLastLoginPassword();
                            break;
                        case AccountLoginType.Guest:
                        case AccountLoginType.Null:
                        case AccountLoginType.Registered:
                            UserName.text = "";
                            Password.text = "";
                            break;
                    }

                    break;
                default:
                    PromptRotation.Show();
                    if (loginDic.ContainsKey(currentLoginType) == false)
                    {
                        loginDic.Add(currentLoginType, new LoginHandler(currentLoginType));
                    }
                
                    loginDic[currentLoginType].AutoLogin();
                    break;
            }
            
        }

        /// <summary>
        /// Logout wipes everything and then shows the panel; CheckAutoLogin in OnShow then finds
        /// Null and waits for input.
        /// </summary>
        private void OnLogout()
        {
            ClearAllInfo();
            Show();
        }

        /// <summary>
        /// Dismisses the error overlay and re-enables the login button, which failure paths may
        /// have left disabled.
        /// </summary>
        private void OnReturn()
        {
            HideError();
            LoginBtn.enabled = true;
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
        }

        /// <summary>
        /// With no route picked, typed credentials are sent as Telephone; otherwise the current
        /// route is used.
        /// </summary>
        private void OnLogin()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            if (currentLoginType == AccountLoginType.Null)
            {
                OnInternallyLogin(AccountLoginType.Telephone);
            }
            else
            {
                OnInternallyLogin(currentLoginType);
            }
           
        }

        /// <summary>
        /// For ACCOUNT_NOT_EXIST or PASSWORD_ERROR, Telephone and Email clear the fields and the
        /// stored internal type, while other types only clear the login type and auth. Any other
        /// error code resets the type to Null and clears only the account info, keeping the typed
        /// text.
        /// </summary>
        private void OnLoginFailed(int code, string desc)
        {
            LoginBtn.enabled = true;
            Alert.ShowWithKey(NetError.GetErrorMessageKey(code), AlertShowType.Return);
            PromptRotation.Hide();
            if (code == (int)NetErrorCode.ACCOUNT_NOT_EXIST || code == (int)NetErrorCode.PASSWORD_ERROR)
            {
                switch (currentLoginType)
                {
                    case AccountLoginType.Telephone:
                    case AccountLoginType.Email:
                        ClearAllInfo();
                        break;
                    default:
                        ClearAccountInfo();
                        break;
                }
            }
            else
            {
                currentLoginType = AccountLoginType.Null;
                ClearAccountInfo();
            }
            
        }

        /// <summary>
        /// Shows the timeout overlay with the given localized term in Info.
        /// </summary>
        private void ShowError(string txt)
        {
            Timeout.gameObject.SetActive(true);
            Info.SetTerm(txt);
        }

        private void HideError()
        {
            Timeout.gameObject.SetActive(false);
        }

        /// <summary>
        /// Success stops this panel from listening for network send errors, so later failures no
        /// longer raise its alert.
        /// </summary>
        private void OnLoginSuccess()
        {
            HideError();
            Hide();
            LoginBtn.enabled = true;
            RegisterBtn.enabled = true;
            NetManager.GetInstance().NetworkSendErrorEvent -= OnSendDataError;
        }

        /// <summary>
        /// Shows immediately if all UI is initialized; otherwise Show is subscribed to
        /// AllUIInitedEvent and runs when that fires.
        /// </summary>
        private void RegiseterLogin()
        {
            if (_gameManager.GetModule<UIModule>().IsAllUIInited())
            {
                Show();
            }
            else
            {
                _gameManager.GetModule<UIModule>().AllUIInitedEvent += Show;
            }
        }
    }
}
