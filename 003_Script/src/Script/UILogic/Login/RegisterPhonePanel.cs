/*
 * Runs a phone form that either registers a new account or binds a phone to the current one, as
 * chosen by panelType. The user requests a verification code, which starts a countdown on the code
 * button, then confirms. OnConfirm validates the fields and either registers through AccountModule
 * or sends a bind message through NetManager. Replies arrive through AccountModule events and two
 * network response handlers, while a network-send-error handler uses state to pick the message for
 * the pending request. All errors share one InfoText that is moved beside the relevant field and
 * disables the confirm button while shown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Net;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Script.Config;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.UILogic.Account;
using Script.UILogic.Common;
using Script.UILogic.Component;
using Script.Events;
using UgcCore.Utils;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.Login
{
	public class RegisterPhonePanel : CommonPanel
	{
		public Text ReceiveCodeText;
		public GameObject UIBg2;
		public InputField UserText;
		public InputField PasswordText;
		public InputField ConfirmText;
		public Button ConfirmBtn;
		public Button CloseBtn;
		public Text InfoText;
		public Button ContinueBtn;
		public GameObject registerObj;
		public GameObject successObj;
		public GameObject infoOject;
		public Button CodeBtn;
		public InputField CodeText;
		public GameObject bindSuccess;
		/// <summary>
		/// Chooses the confirm path and the confirm button's label; Show(type) sets it, and the
		/// default is Register.
		/// </summary>
		protected RegisterPanelType panelType = RegisterPanelType.Register;

		/// <summary>
		/// Marks which request is pending: GetCode after a code request and Action after confirm.
		/// Only OnNetworkErrorEvent reads it, and OnShow resets it to None.
		/// </summary>
		private State state = State.None;
		
		enum State
		{
			None,
			GetCode,
			Action
		}
		
		private NetResponseHandler<TelephoneValidateCallbackMessage> validateResp;
		private NetResponseHandler<BindTelephoneCallbackMessage> bindResp;

		public Button SwitchBtn;
		public Transform UserBottomTrans;
		public Transform CodeBottomTrans;
		public Transform PasswordBottomTrans;
		
		private void Awake()
		{
			SwitchBtn.onClick.AddListener(OnSwitch);
			ConfirmBtn.onClick.AddListener(OnConfirm);
			CloseBtn.onClick.AddListener(OnClose);
			CodeBtn.onClick.AddListener(OnCodeBtn);
			// Returning '\0' from this filter makes the InputField drop the typed character.
			UserText.onValidateInput = OnValidateInput;
			// The phone field's validation result enables or disables the code button.
			UserText.GetComponent<ValidateInput>().OnValidated = OnPhoneValidate;
			PasswordText.onValidateInput = OnValidateInput;
			ConfirmText.onValidateInput = OnValidateInput;
			InfoText.gameObject.SetActive(false);
			ContinueBtn.onClick.AddListener(ContinueClick);
			// The code button stays off until the phone number validates.
			CodeBtn.interactable = false;
		}

		public void Show(RegisterPanelType type)
		{
			panelType = type;
			Show();
		}
		
		protected override void OnInited()
		{
			base.OnInited();
			this.validateResp = new NetResponseHandler<TelephoneValidateCallbackMessage>(CmdId.PhoneCode);
			validateResp.OnSuccessEvent += OnPhoneValidateRespSuccess;
			validateResp.OnErrorEvent += OnPhoneValidateRespError;
			_gameManager.GetModule<AccountModule>().RegisterSuccessEvent += OnRegisterSuccess;
			_gameManager.GetModule<AccountModule>().RegisterFailedEvent += OnRegisterFailed;
			// Only the first call creates the bind handler; the phone-code handler and the account
			// event subscriptions are added on every call.
			if (bindResp == null)
			{
				bindResp = new NetResponseHandler<BindTelephoneCallbackMessage>(CmdId.BindPhone);
				bindResp.OnSuccessEvent += OnBindSuccess;
				bindResp.OnErrorEvent += OnBindError;
			}
		}

		/// <summary>
		/// Tab cycles focus from phone to code to password and back to phone; the confirm field is
		/// outside the cycle, and Tab does nothing there.
		/// </summary>
		private void GetTabDown()
		{
			if (Input.GetKeyDown(KeyCode.Tab))
			{
				if (UserText.isFocused)
				{
					CodeText.Select();
				}
				else if (CodeText.isFocused)
				{
					PasswordText.Select();
				}
				else if (PasswordText.isFocused)
				{
					UserText.Select();
				}
			}
		}
		
		public void GetEnterDown()
		{
			// Checked every frame regardless of focus, so Enter submits from any field.
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
			{
				OnConfirm();
			}
		}
		
		private void Update()
		{
			GetTabDown();
			GetEnterDown();
		}
		
		/// <summary>
		/// Reset on both enable and disable, so a reopened panel never starts on the success view
		/// or a stale code notice.
		/// </summary>
		private void OnEnable()
		{
			successObj.SetActive(false);
			UIBg2.SetActive(false);
			ReceiveCodeText.gameObject.SetActive(false);
		}
		
		private void OnDisable()
		{
			successObj.SetActive(false);
			UIBg2.SetActive(false);
			ReceiveCodeText.gameObject.SetActive(false);
		}
		
		private void OnSwitch()
		{
			UIEventDispatcher.GetInstance().GetPanel<RegisterEmailPanel>().Show(RegisterPanelType.Register);
			gameObject.SetActive(false);
		}

		private void OnBindError(int code, string error)
		{
			// The server answered, so a later send error no longer concerns this request.
			NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
			ShowBindError(code);
		}

		private void OnBindSuccess(BindTelephoneCallbackMessage msg)
		{
			NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
			// The phone the server returns is stored on the current account before
			// account_bind_event is dispatched.
			_gameManager.GetModule<AccountModule>().CurrentAccount.phone = msg.phone;
			bindSuccess.SetActive(true);
			_uiEventCenter.DispatchEvent(new AccountEvent("account_bind_event"));
		}

		private void ShowBindError(int code)
		{
			PromptRotation.Hide();
			ShowError(CodeBottomTrans, NetError.GetTranslateErrorMessage(code, "绑定失败，请重试"));
		}

		private void OnNetworkErrorEvent()
		{
			// A hidden panel ignores send errors and keeps its subscription.
			if (!gameObject.activeSelf)
				return;
			PromptRotation.Hide();
			NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
			// State picks the message: GetCode gives the code-retry term, and Action gives the
			// bind or register failure term depending on panelType. None shows nothing beyond
			// hiding the spinner.
			switch (state)
			{
				case State.GetCode:
					ShowErrorByKey(CodeBtn.transform, "register_info_phone_verify_retry", "获取验证码失败，请重试");					
					break;
				case State.Action:
					if(panelType == RegisterPanelType.Bind)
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
		/// Uses the translation of key when one exists, else the fallback, and always places it
		/// beside the code field through ShowError.
		/// </summary>
		private void ShowErrorByKey(Transform tf, string key, string fallback = "")
		{
			var info = fallback;
			string term;
			if(LocalizationManager.TryGetTranslation(key, out term))
			{
				info = term;
			}
			ShowError(CodeBottomTrans, info);
		}
		
		private void OnPhoneValidateRespError(int code, string error)
		{
			var info = NetError.GetTranslateErrorMessage(code, error);
			NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
			ShowPhoneValidateRespError(CodeBottomTrans, info);
		}

		private void OnPhoneValidateRespSuccess(TelephoneValidateCallbackMessage msg)
		{
			NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
			// CodeTimer reads respCodeTime on every tick, so the server's expiry reshapes the
			// running countdown. With an expire of 120 arriving 2 s after the click, 118 s remain,
			// and the button resets 120 s after the click.
			respCodeTime = msg.expire;
			StartCoroutine(ShowReceiveCode(CodeBottomTrans, "验证码已发送，请查收"));
		}

		private void OnClose()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.RETURN);
			Hide();
			UIEventDispatcher.GetInstance().GetPanel<LoginPanel>().Show();
		}

		private void OnCodeBtn()
		{
			// An empty or non-matching number shows the error and sends nothing.
			if (string.IsNullOrEmpty(UserText.text) || !ValidateInput.IsMatch(UserText.text, ValidateInput.Type.PhoneNumber))
			{
				ShowErrorByKey(UserText.transform, "register_info_phone_wrong", "请输入正确的手机号");
				return;
			}
			state = State.GetCode;
			CodeBtn.interactable = false;
			var phoneCodeMsg = new PhoneCodeMessage(UserText.text.Trim());
			NetManager.GetInstance().SendCmdRequest(phoneCodeMsg);
			waittingCode = true;
			StartCoroutine(CodeTimer());
			// Removing before adding keeps a single subscription however often the button is
			// pressed.
			NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
			NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkErrorEvent;
		}

		private readonly WaitForSecondsRealtime secWaiter = new WaitForSecondsRealtime(1);
		/// <summary>
		/// Countdown length in seconds; it stays 60 until a code response supplies expire.
		/// </summary>
		private float respCodeTime = 60;
		/// <summary>
		/// Counts down in real time, unaffected by time scale, refreshing once a second. With 60 s
		/// the label shows 60s, then 59s and so on, with the cast dropping fractions; once 60 s
		/// have passed the button is reset. The do-while shows at least one value.
		/// </summary>
		IEnumerator CodeTimer()
		{
			var time = Time.realtimeSinceStartup;
			var timeText = CodeBtn.GetComponentInChildren<Text>();
			do
			{
				timeText.text = ((int)(respCodeTime + time - Time.realtimeSinceStartup)) + "s";
				yield return secWaiter;
			}
			while (Time.realtimeSinceStartup - time < respCodeTime);
			ResetCodeBtn();
		}

		/// <summary>
		/// Restores the translated label, with a built-in fallback, and re-enables the button.
		/// OnShow calls it too, so the button is enabled on each show before any number is typed.
		/// </summary>
		private void ResetCodeBtn()
		{
			Text text = CodeBtn.GetComponentInChildren<Text>();
			var info = "获取验证码";
			string textInfo;
			if (LocalizationManager.TryGetTranslation("register_info_phone_verify", out textInfo))
			{
				info = textInfo;
			}
			waittingCode = false;
			text.text = info;
			CodeBtn.interactable = true;
		}

		/// <summary>
		/// True from a code request until the countdown ends; it keeps OnPhoneValidate from
		/// re-enabling the button mid-countdown.
		/// </summary>
		private bool waittingCode = false;
		private void OnPhoneValidate(bool ok)
		{
			if (ok)
			{
				HideError();
				if (!waittingCode)
				{
					CodeBtn.interactable = true;
				}
				return;
			}
			// An invalid number disables the code button and shows the error beside the phone
			// field, which also disables confirm; a later valid number clears both.
			CodeBtn.interactable = false;
			var info = LocalizationManager.GetTranslation("register_info_phone_wrong");
			ShowError(UserBottomTrans, info);
		}

		private void OnRegisterFailed(string errorMessage)
		{
			// The spinner is hidden even when the panel is inactive; the error only shows while
			// the panel is active.
			PromptRotation.Hide();
			
			if (gameObject.activeSelf == false)
				return;

			StartCoroutine(ShowErrorCo(UserBottomTrans, errorMessage));
		}

		private void OnRegisterSuccess()
		{
			PromptRotation.Hide();
			// Swaps the form for the success view over the second background; ContinueClick closes
			// it.
			registerObj.SetActive(false);
			successObj.SetActive(true);
			UIBg2.SetActive(true);
		}

		/// <summary>
		/// 继续
		/// </summary>
		public void ContinueClick()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
			Hide();
			successObj.SetActive(false);
			UIBg2.SetActive(false);
		}
		
		private char OnValidateInput(String text, int charIndex, char addedChar)
		{
			// The whole prospective text is tested, with the new character appended at the end
			// regardless of charIndex. The same username rule applies to the phone field and to
			// both password fields.
			if (AccountUtil.IsUserNameMatch(text + addedChar))
			{
				return addedChar;
			}

			return '\u0000';
		}

		private void OnConfirm()
		{
			if (panelType == RegisterPanelType.Bind)
			{
				OnBind();
				return;
			}
			OnReg();
		}
		
		/// <summary>
		/// Checks run in order, and the first failure shows its error for two seconds and stops:
		/// phone format, a password of at least six by AccountUtil.GetStringLength, matching
		/// trimmed passwords, then a non-empty code.
		/// </summary>
		private void OnBind()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
			if (string.IsNullOrEmpty(UserText.text) || !ValidateInput.IsMatch(UserText.text, ValidateInput.Type.PhoneNumber))
			{
				var info = LocalizationManager.GetTranslation("register_info_phone_wrong");
				StartCoroutine(ShowErrorCo(UserBottomTrans, info));
				return;
			}
			if (AccountUtil.GetStringLength(PasswordText.text) < 6)
			{
				var info = LocalizationManager.GetTranslation("register_info_password_short");
				StartCoroutine(ShowErrorCo(PasswordBottomTrans, info));
				return;
			}
			if (!PasswordText.text.Trim().Equals(ConfirmText.text.Trim()))
			{
				var info = LocalizationManager.GetTranslation("register_info_different_password");
				StartCoroutine(ShowErrorCo(PasswordBottomTrans, info));
				return;
			}
			if (string.IsNullOrEmpty(CodeText.text.Trim()))
			{
				
				var bottomInfo = "";
				string text;
				if (LocalizationManager.TryGetTranslation("register_info_phone_verify_illegal", out text))
				{
					bottomInfo = text;
				}
				StartCoroutine(ShowErrorCo(CodeBottomTrans, bottomInfo));
				return;
			}
			
			// State is set before sending so that a send error reports a bind failure.
			state = State.Action;
			PromptRotation.Show();
			NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
			NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkErrorEvent;

			var bindMessage = new BindTelephoneMessage(UserText.text.Trim(), CodeText.text.Trim(), PasswordText.text);
			NetManager.GetInstance().SendCmdRequest(bindMessage);
		}

		/// <summary>
		/// Same checks as OnBind, except that a phone-field length of at least six replaces the
		/// phone format check, and the code is checked before the password match.
		/// </summary>
		private void OnReg()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
			if (AccountUtil.GetStringLength(UserText.text) < 6)
			{
				var info = LocalizationManager.GetTranslation("register_info_name_short");
				StartCoroutine(ShowErrorCo(UserBottomTrans, info));
				return;
			}
			if (AccountUtil.GetStringLength(PasswordText.text) < 6)
			{
				var info = LocalizationManager.GetTranslation("register_info_password_short");
				StartCoroutine(ShowErrorCo(PasswordBottomTrans, info));
				return;
			}
			
			if (string.IsNullOrEmpty(CodeText.text.Trim()))
			{
				var bottomInfo = "";
				string text;
				if (LocalizationManager.TryGetTranslation("register_info_phone_verify_illegal", out text))
				{
					bottomInfo = text;
				}
				StartCoroutine(ShowErrorCo(CodeBottomTrans, bottomInfo));
				return;
			}
            
			if (!PasswordText.text.Trim().Equals(ConfirmText.text.Trim()))
			{
				var info = LocalizationManager.GetTranslation("register_info_different_password");
				StartCoroutine(ShowErrorCo(PasswordBottomTrans, info));
				return;
			}
			state = State.Action;
			PromptRotation.Show();
			// The password is trimmed here, unlike in OnBind.
			_gameManager.GetModule<AccountModule>().Register(UserText.text.Trim(), PasswordText.text.Trim(), CodeText.text.Trim(), AccountRegisterType.Telephone);
		}
		private void OnLoginSuccessed()
		{
			this.Hide();
		}

		/// <summary>
		/// Each show clears the fields, the state and any stale send-error handler, resets the code
		/// button, brings the panel to the front and labels the confirm button by panelType.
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
			ConfirmBtn.interactable = true;
			NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkErrorEvent;
			ResetCodeBtn();
			transform.SetAsLastSibling();
			ConfirmBtn.GetComponentInChildren<UText>(true)
				.SetTerm(panelType == RegisterPanelType.Bind ? "register_info_bind" : "register_tile");
		}
		
		private IEnumerator ShowErrorCo(Transform tf, string info)
		{
			// Only the y of InfoText changes, so the message lines up with the given field.
			InfoText.transform.position = new Vector3(InfoText.transform.position.x, tf.position.y, InfoText.transform.position.z); 
			InfoText.gameObject.SetActive(true);
			InfoText.text = info;
			ConfirmBtn.interactable = false;
			// Uses scaled time, unlike the code countdown. After two seconds confirm re-enables
			// and both password fields are cleared, so the user must retype them.
			yield return new WaitForSeconds(2);
			ConfirmBtn.interactable = true;
			PasswordText.text = "";
			ConfirmText.text = "";
			InfoText.gameObject.SetActive(false);
		}

		/// <summary>
		/// Unlike ShowErrorCo, the message and the disabled confirm button stay until HideError
		/// runs.
		/// </summary>
		public void ShowError(Transform tf, string info)
		{
			InfoText.transform.position = new Vector3(InfoText.transform.position.x, tf.position.y, InfoText.transform.position.z);
			InfoText.gameObject.SetActive(true);
			InfoText.text = info;
			ConfirmBtn.interactable = false;
		}
		
		public void ShowPhoneValidateRespError(Transform tf, string info)
		{
			InfoText.transform.position = new Vector3(InfoText.transform.position.x, tf.position.y, InfoText.transform.position.z); 
			InfoText.gameObject.SetActive(true);
			InfoText.text = info;
			ConfirmBtn.interactable = false;
		}
		
		public void HideError()
		{
			InfoText.gameObject.SetActive(false);
			ConfirmBtn.interactable = true;
		}

		private IEnumerator ShowReceiveCode(Transform obj,string info)
		{
			ReceiveCodeText.transform.position = new Vector3(ReceiveCodeText.transform.position.x,obj.transform.position.y,ReceiveCodeText.transform.position.z);
			ReceiveCodeText.gameObject.SetActive(true);
			ReceiveCodeText.text = info;
			yield return new WaitForSeconds(5);
			
			ReceiveCodeText.gameObject.SetActive(false);
		}
	}
}
