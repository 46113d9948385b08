/*
 * Shows the signed-in account's binding state and routes its buttons. Init subscribes to the UI
 * event center's account_bind_event, so each bind event reruns OnShow. OnShow reads
 * AccountModule.CurrentAccount, masks the email and phone, and swaps each value text against its
 * bind button. The bind buttons open the email or phone register panel in Bind mode, and logout
 * goes through AccountModule before the view hides.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Script.Manager.Game;
using Script.Module.Account;
using Script.UILogic.Login;
using Script.Manager.GameAudio;
using Script.Config.ConfigData;
namespace Script.UILogic.Account{
	public class AccountView : BaseView
	{
		public Text emailText;
		public Text phoneText;
		public Text realNameText;
		public Button emailBtn;
		public Button phoneBtn;
		public Button realNameBtn;
		public Button passwordBtn;
		public Button logoutBtn;

		void Awake(){
			passwordBtn.onClick.AddListener(OnBtnModifyPassword);
			logoutBtn.onClick.AddListener(OnLogout);
			emailBtn.onClick.AddListener(OnEmailBtn);
			phoneBtn.onClick.AddListener(OnPhoneBtn);
			realNameBtn.onClick.AddListener(OnRealNameBtn);
		}
		public override void Init()
		{
			base.Init();
			GameManager.GetInstance().GetApplication().AppUiCanvas.GetUiEventCenter().AddEventListener("account_bind_event", OnBindEvent);
		}

		private void OnBindEvent(UgcCore.EventCore.CoreEvent obj)
		{
			OnShow();
		}

		
		protected override void OnShow()
		{
			var info = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount;
			var email = info.email;
			if (!string.IsNullOrEmpty(email)) {
				email = email.Trim();
				var parternt = @"(\w?)(\w+)(\w)(@\w+\.[a-z]+(\.[a-z]+)?)";
				email = Regex.Replace(email, parternt, "$1****$3$4");
				emailText.text = string.IsNullOrEmpty(email) ? "未绑定" : email;
			}

			if (!string.IsNullOrEmpty(info.phone)) {
				// Keeps the first three digits and the last four and fills the rest with
				// asterisks. For 12345678901, the tail 8901 is left-padded to 8 characters, giving
				// 123****8901.
				var phonetemp = info.phone.Substring(0, 3)+ info.phone.Substring(info.phone.Trim().Length-4).PadLeft(info.phone.Trim().Length - 3, '*');
				phoneText.text = string.IsNullOrEmpty(info.phone) ? "未绑定" : phonetemp;
			}
			
			realNameText.text = info.cert == 1 ? "已完成" : "未认证";
			// Within each pair, exactly one of the value text and its bind button is visible. The
			// email test uses the masked string, which is empty only when the stored email is
			// empty or only whitespace.
			emailText.gameObject.SetActive(!string.IsNullOrEmpty(email));
			phoneText.gameObject.SetActive(!string.IsNullOrEmpty(info.phone));
			realNameText.gameObject.SetActive(info.cert == 1);
			emailBtn.gameObject.SetActive(string.IsNullOrEmpty(email));
			phoneBtn.gameObject.SetActive(string.IsNullOrEmpty(info.phone));
			realNameBtn.gameObject.SetActive(info.cert != 1);
			
			
		}

		void OnEmailBtn()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			UgcCore.EventCore.UIEventDispatcher.GetInstance().GetPanel<Script.UILogic.Login.RegisterEmailPanel>().Show(RegisterPanelType.Bind);
		}

		void OnPhoneBtn()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			UgcCore.EventCore.UIEventDispatcher.GetInstance().GetPanel<Script.UILogic.Login.RegisterPhonePanel>().Show(RegisterPanelType.Bind);
		}

		void OnRealNameBtn()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			Application.OpenURL("http://www.gamesite.example/");
		}


		void OnLogout()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			GameManager.GetInstance().GetModule<AccountModule>().Logout();
			Hide();
		}

		void OnBtnModifyPassword()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			Application.OpenURL("http://www.gamesite.example/");
		}
	}
}
