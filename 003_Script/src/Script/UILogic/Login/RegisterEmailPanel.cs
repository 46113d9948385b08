/*
 * Drives a panel that either registers a new account by e-mail or binds an e-mail to the current
 * account, depending on the RegisterPanelType passed to Show. The user enters an e-mail and asks
 * the server for a verification code, then fills in password, confirmation and code. OnConfirm
 * validates these locally and then either sends a BindEmailMessage or calls AccountModule.Register
 * with the Email type. Replies come back through NetResponseHandler callbacks and AccountModule
 * events, and the state field tells OnNetworkErrorEvent which step a failed send belonged to. A
 * single InfoText label is moved next to whichever field an error concerns.
 */
using System;
using System.Collections;
using Script.Config.ConfigData;
using Script.Events;
using Script.Manager;
using Script.Manager.GameAudio;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Net;
using Script.UILogic.Account;
using Script.UILogic.Common;
using Script.UILogic.Component;
using UgcCore.EventCore;
using UgcCore.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ValidateInput = Script.UILogic.Account.ValidateInput;

namespace Script.UILogic.Login
{
    public class RegisterEmailPanel : CommonPanel
    {
        /// <summary>
        /// Records which request was sent last, so a network send error is reported for the right
        /// step; None means nothing has been sent since OnShow.
        /// </summary>
        private enum State
        {
            None,
            GetCode,
            Action
        }

        public Text ReceiveCodeText;
        public GameObject UIBG2;
        public InputField UserText;
        public InputField PasswordText;
        public InputField ConfirmText;
        public Button ConfirmBtn;
        public Button CloseBtn;
        public Text InfoText;
        public Button ContinueBtn;
        public Button ContinueBtn2;
        public GameObject registerObj;
        public GameObject successObj;
        public GameObject infoOject;
        public Button CodeBtn;
        public InputField CodeText;
        public GameObject bindSuccess;

        /// <summary>
        /// Set by Show(RegisterPanelType). Bind routes OnConfirm to OnBind and changes ConfirmBtn's
        /// label; any other value registers.
        /// </summary>
        protected RegisterPanelType panelType;
        private State state = State.None;
        /// <summary>
        /// Created once in OnInited; the null checks there stop repeated initialisation from
        /// attaching a second set of handlers.
        /// </summary>
        private NetResponseHandler<EmailValidateCallbackMessage> validateResp;
        private NetResponseHandler<BindEmailCallbackMessage> bindResp;
        public Button SwitchBtn;
        /// <summary>
        /// True while the code countdown runs; stops OnEmailValidate from re-enabling CodeBtn
        /// before the timer ends.
        /// </summary>
        private bool waittingCode;

        /// <summary>
        /// Wires the buttons and input filters. The e-mail field's ValidateInput component reports
        /// validity through OnEmailValidate, which controls CodeBtn.
        /// </summary>
        private void Awake()
        {
            SwitchBtn.onClick.AddListener(OnSwitch);
            ConfirmBtn.onClick.AddListener(OnConfirm);
            CloseBtn.onClick.AddListener(OnClose);
            CodeBtn.onClick.AddListener(OnCodeBtn);
            UserText.onValidateInput = OnValidateInput;
            UserText.GetComponent<ValidateInput>().OnValidated = OnEmailValidate;
            PasswordText.onValidateInput = OnValidateInput;
            ConfirmText.onValidateInput = OnValidateInput;
            InfoText.gameObject.SetActive(false);
            ContinueBtn.onClick.AddListener(ContinueClick);
            ContinueBtn2.onClick.AddListener(ContinueClick);
            // Starts disabled; only a valid e-mail (OnEmailValidate) or ResetCodeBtn enables it.
            CodeBtn.interactable = false;
            bindSuccess.SetActive(false);
        }

        private void OnSwitch()
        {
            UIEventDispatcher.GetInstance().GetPanel<RegisterPhonePanel>().Show(RegisterPanelType.Register);
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Hides the success view, second background and code-sent notice, so none of them carries
        /// over when the panel reappears.
        /// </summary>
        private void OnEnable()
        {
            successObj.SetActive(false);
            UIBG2.SetActive(false);
            ReceiveCodeText.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            successObj.SetActive(false);
            UIBG2.SetActive(false);
            ReceiveCodeText.gameObject.SetActive(false);
        }

        /// <summary>
        /// panelType must be set before Show(), because OnShow reads it to pick ConfirmBtn's label.
        /// </summary>
        public void Show(RegisterPanelType type)
        {
            panelType = type;
            Show();
        }

        protected override void OnInited()
        {
            base.OnInited();
            if (validateResp == null)
            {
                validateResp = new NetResponseHandler<EmailValidateCallbackMessage>(CmdId.EmailCode);
                validateResp.OnSuccessEvent += OnValidateRespSuccess;
                validateResp.OnErrorEvent += OnValidateRespError;
            }

            if (bindResp == null)
            {
                bindResp = new NetResponseHandler<BindEmailCallbackMessage>(CmdId.BindEmail);
                bindResp.OnSuccessEvent += OnBindSuccess;
                bindResp.OnErrorEvent += OnBindError;
            }

            // RegisterPanel subscribes to the same AccountModule events, so a registration result
            // reaches both panels.
            _gameManager.GetModule<AccountModule>().RegisterSuccessEvent += OnRegisterSuccess;
            _gameManager.GetModule<AccountModule>().RegisterFailedEvent += OnRegisterFailed;
        }

        /// <summary>
        /// Each reply handler unsubscribes OnNetworkErrorEvent, so a later send error is not blamed
        /// on a request that has already been answered.
        /// </summary>
        private void OnBindError(int code, string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
            PromptRotation.Hide();
            ShowBindError(code);
        }

        /// <summary>
        /// Copies the bound address into the cached account, shows bindSuccess and dispatches
        /// account_bind_event on the UI event center.
        /// </summary>
        private void OnBindSuccess(BindEmailCallbackMessage msg)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
            PromptRotation.Hide();
            _gameManager.GetModule<AccountModule>().CurrentAccount.email = msg.email;
            bindSuccess.SetActive(true);
            _uiEventCenter.DispatchEvent(new AccountEvent("account_bind_event"));
        }

        /// <summary>
        /// Uses NetError's translation for the code, or a bind-failed fallback, placed under
        /// CodeBtn.
        /// </summary>
        private void ShowBindError(int code)
        {
            PromptRotation.Hide();
            ShowError(CodeBtn.transform, NetError.GetTranslateErrorMessage(code, "绑定失败，请重试"));
        }

        /// <summary>
        /// Subscribed just before each send and ignored while the panel is hidden. It unsubscribes
        /// itself, so one send error produces one message. The text is chosen by state and
        /// panelType; with state None no message is shown.
        /// </summary>
        private void OnNetworkErrorEvent()
        {
            if (!gameObject.activeSelf)
                return;
            PromptRotation.Hide();
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
            switch (state)
            {
                case State.GetCode:
                    ShowErrorByKey(CodeBtn.transform, "register_info_email_verify_retry", "获取验证码失败，请重试");
                    break;
                case State.Action:
                    if (panelType == RegisterPanelType.Bind)
                    {
                        ShowErrorByKey(CodeBtn.transform, "register_info_bind_fail", "绑定失败，请重试");
                    }
                    else
                    {
                        ShowErrorByKey(CodeBtn.transform, "register_info_fail", "注册失败，请重试");
                    }

                    break;
            }
        }

        /// <summary>
        /// If the key has no translation, the fallback text is shown unchanged.
        /// </summary>
        private void ShowErrorByKey(Transform tf, string key, string fallback = "")
        {
            string msg = fallback;
            string tran;
            if (I2.Loc.LocalizationManager.TryGetTranslation(key, out tran))
            {
                msg = tran;
            }

            ShowError(tf, msg);
        }

        /// <summary>
        /// Shows the server's raw error text 200 units below CodeBtn. CodeBtn stays locked until
        /// the running countdown ends.
        /// </summary>
        private void OnValidateRespError(int code, string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
            ShowEmailValidateRespError(CodeBtn.transform, error);
        }

        /// <summary>
        /// Stores the server's expire value as the countdown length. CodeTimer reads respCodeTime
        /// on every tick, so it adopts the new value mid-count: with an expire of 120 arriving 2 s
        /// in, the label next shows about 118s.
        /// </summary>
        private void OnValidateRespSuccess(EmailValidateCallbackMessage msg)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
            respCodeTime = msg.expire;
            StartCoroutine(ShowReceiveCode(CodeBtn.transform, "验证码已发送，请查收"));
        }

        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.RETURN);
            Hide();
        }

        /// <summary>
        /// Rejects empty or non-e-mail input before sending. CodeBtn is locked and the countdown
        /// starts when the request is sent, not when the reply arrives.
        /// </summary>
        private void OnCodeBtn()
        {
            if (string.IsNullOrEmpty(UserText.text) ||
                !ValidateInput.IsMatch(UserText.text, ValidateInput.Type.Email))
            {
                ShowErrorByKey(UserText.transform, "register_info_email_wrong", "请输入正确的邮箱");
                return;
            }

            state = State.GetCode;
            CodeBtn.interactable = false;
            EmailCodeMessage message = new EmailCodeMessage(UserText.text.Trim());
            NetManager.GetInstance().SendCmdRequest(message);
            waittingCode = true;
            StartCoroutine(nameof(CodeTimer));
            // Removing before adding keeps a single subscription, because C# events accept the
            // same handler twice.
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkErrorEvent;
        }

        /// <summary>
        /// Countdown length in seconds. It is 60 until a code reply overwrites it with its expire
        /// value, which then stays for later requests.
        /// </summary>
        private float respCodeTime = 60;
        /// <summary>
        /// Reused on every tick. It is realtime, so the countdown ignores Time.timeScale.
        /// </summary>
        private WaitForSecondsRealtime secWaiter = new WaitForSecondsRealtime(1f);

        /// <summary>
        /// The label shows whole seconds left, truncated: with respCodeTime 60 and 0.4 s elapsed it
        /// shows 59s. The do-while writes the label at least once and checks the time only after
        /// each one-second wait. Once elapsed real time reaches respCodeTime, ResetCodeBtn unlocks
        /// the button.
        /// </summary>
        private IEnumerator CodeTimer()
        {
            float time = Time.realtimeSinceStartup;
            Text text = CodeBtn.GetComponentInChildren<Text>();
            do
            {
                text.text = (int)(respCodeTime + time - Time.realtimeSinceStartup) + "s";
                yield return secWaiter;
            } while (Time.realtimeSinceStartup - time < respCodeTime);

            ResetCodeBtn();
        }

        /// <summary>
        /// Restores the localized label (or the fallback), clears waittingCode and enables CodeBtn
        /// without re-checking the e-mail field. OnCodeBtn checks the field again when pressed.
        /// OnShow also calls this.
        /// </summary>
        private void ResetCodeBtn()
        {
            var text = CodeBtn.GetComponentInChildren<Text>();
            string value = "获取验证码";
            string translation;
            if (I2.Loc.LocalizationManager.TryGetTranslation("register_info_email_verify",out translation))
            {
                value = translation;
            }
            waittingCode = false;
            text.text = value;
            CodeBtn.interactable = true;
        }

        /// <summary>
        /// Valid input hides any error and re-enables ConfirmBtn through HideError, and enables
        /// CodeBtn only when no countdown is running. Invalid input disables CodeBtn and shows the
        /// wrong-email message.
        /// </summary>
        private void OnEmailValidate(bool ok)
        {
            if (ok)
            {
                HideError();
                if (!waittingCode)
                {
                    CodeBtn.interactable = true;
                }
            }
            else
            {
                CodeBtn.interactable = false;
                string tip = I2.Loc.LocalizationManager.GetTranslation("register_info_email_wrong");
                ShowError(UserText.transform, tip);
            }
        }

        /// <summary>
        /// Shows the module's message beside the e-mail field for two seconds; ShowErrorCo also
        /// clears both password fields.
        /// </summary>
        private void OnRegisterFailed(string errorMessage)
        {
            PromptRotation.Hide();
            StartCoroutine(ShowErrorCo(UserText.transform, errorMessage));
        }

        /// <summary>
        /// Swaps the form for the success view; ContinueClick later hides the panel and these
        /// views.
        /// </summary>
        private void OnRegisterSuccess()
        {
            PromptRotation.Hide();
            registerObj.SetActive(false);
            successObj.SetActive(true);
            UIBG2.SetActive(true);
        }

        public void ContinueClick()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            Hide();
            successObj.SetActive(false);
            UIBG2.SetActive(false);
        }

        /// <summary>
        /// Accepts the typed character only if the current text plus that character passes
        /// AccountUtil.IsUserNameMatch. Returning '\0' makes InputField drop the character. The
        /// same filter is used for the e-mail field and both password fields.
        /// </summary>
        private char OnValidateInput(string text, int charIndex, char addedChar)
        {
            if (AccountUtil.IsUserNameMatch(text + addedChar.ToString()))
            {
                return addedChar;
            }

            return '\0';
        }

        private void OnConfirm()
        {
            if (panelType == RegisterPanelType.Bind)
            {
                OnBind();
            }
            else
            {
                OnReg();
            }
        }

        /// <summary>
        /// Runs its checks in order, and the first failure shows its message and stops. The order
        /// is: e-mail format, trimmed passwords equal, password length of at least 6 on the
        /// untrimmed text, then a non-empty trimmed code.
        /// </summary>
        private void OnBind()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            if (string.IsNullOrEmpty(UserText.text) ||
                !ValidateInput.IsMatch(UserText.text, ValidateInput.Type.Email))
            {
                StartCoroutine(ShowErrorCo(UserText.transform,
                    I2.Loc.LocalizationManager.GetTranslation("register_info_email_wrong")));
                return;
            }

            if (!PasswordText.text.Trim().Equals(ConfirmText.text.Trim()))
            {
                StartCoroutine(ShowErrorCo(ConfirmText.transform,
                    I2.Loc.LocalizationManager.GetTranslation("register_info_different_password")));
                return;
            }

            if ((AccountUtil.GetStringLength(PasswordText.text) < 6))
            {
                StartCoroutine(ShowErrorCo(PasswordText.transform,
                    I2.Loc.LocalizationManager.GetTranslation("register_info_password_short")));
                return;
            }

            if (string.IsNullOrEmpty(CodeText.text.Trim()))
            {
                string tr = "";
                string translation;
                if (I2.Loc.LocalizationManager.TryGetTranslation("register_info_email_verify_illegal", out translation))
                {
                    tr = translation;
                }

                StartCoroutine(ShowErrorCo(CodeText.transform, tr));
                return;
            }

            PromptRotation.Show();
            // The e-mail and code are trimmed, but the password is sent as typed.
            var msg = new BindEmailMessage(UserText.text.Trim(), CodeText.text.Trim(), PasswordText.text);
            NetManager.GetInstance().SendCmdRequest(msg);
            // Set together with the subscription below, so a send error picks the bind or register
            // message.
            state = State.Action;
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkErrorEvent;
        }

        /// <summary>
        /// Same sequence as OnBind, except the first check is a minimum length of 6 for UserText
        /// rather than an e-mail format. The result arrives through AccountModule's events.
        /// </summary>
        private void OnReg()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
            if ((AccountUtil.GetStringLength(UserText.text) < 6))
            {
                StartCoroutine(ShowErrorCo(UserText.transform,
                    I2.Loc.LocalizationManager.GetTranslation("register_info_name_short")));
                return;
            }

            if (!PasswordText.text.Trim().Equals(ConfirmText.text.Trim()))
            {
                StartCoroutine(ShowErrorCo(ConfirmText.transform,
                    I2.Loc.LocalizationManager.GetTranslation("register_info_different_password")));
                return;
            }

            if ((AccountUtil.GetStringLength(PasswordText.text) < 6))
            {
                StartCoroutine(ShowErrorCo(PasswordText.transform,
                    I2.Loc.LocalizationManager.GetTranslation("register_info_password_short")));
                return;
            }

            if (string.IsNullOrEmpty(CodeText.text.Trim()))
            {
                string tr = "";
                string translation;
                if (I2.Loc.LocalizationManager.TryGetTranslation("register_info_email_verify_illegal", out translation))
                {
                    tr = translation;
                }

                StartCoroutine(ShowErrorCo(CodeText.transform, tr));
                return;
            }

            PromptRotation.Show();
            _gameManager.GetModule<AccountModule>().Register(UserText.text.Trim(), PasswordText.text.Trim(),
                CodeText.text.Trim(), AccountRegisterType.Email);
            state = State.Action;
        }

        private void OnLoginSuccessed()
        {
            Hide();
        }

        /// <summary>
        /// Resets every field, view and flag for a fresh attempt, drops any leftover network-error
        /// subscription and resets CodeBtn. SetAsLastSibling draws the panel above its siblings.
        /// </summary>
        protected override void OnShow()
        {
            base.OnShow();
            state = State.None;
            UserText.text = "";
            PasswordText.text = "";
            ConfirmText.text = "";
            CodeText.text = "";
            InfoText.gameObject.SetActive(false);
            registerObj.SetActive(true);
            successObj.SetActive(false);
            bindSuccess.SetActive(false);
            ConfirmBtn.interactable = true;
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
            ResetCodeBtn();
            transform.SetAsLastSibling();
            ConfirmBtn.GetComponentInChildren<UText>(true).SetTerm(
                panelType == RegisterPanelType.Bind ? "register_info_bind" : "register_tile");
        }

        /// <summary>
        /// Places InfoText 15 units below the target field and locks ConfirmBtn for two scaled-time
        /// seconds. It then re-enables ConfirmBtn, clears both password fields and hides the
        /// message.
        /// </summary>
        private IEnumerator ShowErrorCo(Transform obj, string info)
        {
            InfoText.GetComponent<RectTransform>().anchoredPosition = new Vector2(InfoText.GetComponent<RectTransform>().anchoredPosition.x, obj.GetComponent<RectTransform>().anchoredPosition.y - 15f);
            InfoText.gameObject.SetActive(true);
            InfoText.text = info;
            ConfirmBtn.interactable = false;
            yield return new WaitForSeconds(2);
            ConfirmBtn.interactable = true;
            PasswordText.text = "";
            ConfirmText.text = "";
            InfoText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Uses the same placement as ShowErrorCo but has no timeout. The message and the
        /// ConfirmBtn lock stay until HideError, which in this class only OnEmailValidate calls.
        /// </summary>
        public void ShowError(Transform tf, string info)
        {
            InfoText.GetComponent<RectTransform>().anchoredPosition = new Vector2(InfoText.GetComponent<RectTransform>().anchoredPosition.x, tf.GetComponent<RectTransform>().anchoredPosition.y - 15f);
            InfoText.gameObject.SetActive(true);
            InfoText.text = info;
            ConfirmBtn.interactable = false;
        }

        /// <summary>
        /// Same as ShowError but placed 200 units below the target, matching the code-sent notice.
        /// </summary>
        public void ShowEmailValidateRespError(Transform tf, string info)
        {
            InfoText.GetComponent<RectTransform>().anchoredPosition = new Vector2(InfoText.GetComponent<RectTransform>().anchoredPosition.x, tf.GetComponent<RectTransform>().anchoredPosition.y - 200f);
            InfoText.gameObject.SetActive(true);
            InfoText.text = info;
            ConfirmBtn.interactable = false;
        }

        public void HideError()
        {
            InfoText.gameObject.SetActive(false);
            ConfirmBtn.interactable = true;
        }

        /// <summary>
        /// Shows the code-sent notice 200 units below the target for five seconds; OnEnable and
        /// OnDisable also hide it.
        /// </summary>
        private IEnumerator ShowReceiveCode(Transform obj, string info)
        {
            ReceiveCodeText.GetComponent<RectTransform>().anchoredPosition = new Vector2(ReceiveCodeText.GetComponent<RectTransform>().anchoredPosition.x, obj.GetComponent<RectTransform>().anchoredPosition.y - 200f);
            ReceiveCodeText.gameObject.SetActive(true);
            ReceiveCodeText.text = info;
            yield return new WaitForSeconds(5);
            ReceiveCodeText.gameObject.SetActive(false);
        }
    }
}
