/*
 * Asks the player to choose a nickname and prefills a random one from the nickname config. OnShow
 * subscribes to AccountModule's update events and OnHide removes them. Confirm sends the text
 * through SetPlayerName. Success hides the panel and fires success, and failure shows an alert
 * keyed by the error code.
 */
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Net;
using Script.UILogic.Component;
using Script.UILogic.Common;
using System;
using UnityEngine;
using UnityEngine.UI;
using Script.Manager.Config;
using Script.Config.ConfigData;
using Util.UI;

namespace Script.UILogic.Account{
	public class NickNamePanel : CommonPanel
	{
		public InputField inputField;
		public Button comfirm;
		public Button random;
		public Action success;
		NicknameConfigData nicknameConfig;
		protected override void OnInited()
		{
			base.OnInited();
			comfirm.onClick.AddListener(OnComfirm);
			random.onClick.AddListener(OnRandom);
			// Input validation goes through an InputLimitTool built with a limit of 16.
			inputField.onValidateInput = new InputLimitTool(inputField, 16).OnValidateInput;
			
		}

		void OnFail(int code, string error) {
			Alert.ShowWithKey(NetError.GetErrorMessageKey(code));
		}

		void AddEvent()
		{
			GameManager.GetInstance().GetModule<AccountModule>().UpdatePlayerSuccessEvent += OnSuccess;
			GameManager.GetInstance().GetModule<AccountModule>().UpdatePlayerFailedEvent += OnFail;

		}
		void RemoveEvent()
		{
			GameManager.GetInstance().GetModule<AccountModule>().UpdatePlayerSuccessEvent -= OnSuccess;
			GameManager.GetInstance().GetModule<AccountModule>().UpdatePlayerFailedEvent -= OnFail;
		}

		void OnRandom()
        {
			// The field is left as it is when no nickname config has been loaded.
			if (nicknameConfig!=null)
			{
				inputField.text = nicknameConfig.GetRandomNickname();
			}
			
        }
		void OnComfirm()
		{
			GameManager.GetInstance().GetModule<AccountModule>().SetPlayerName(inputField.text);
		}

		public override bool OnKeyDown(string keyString)
		{
			return true;
		}

		protected override void OnShow()
		{
			base.OnShow();
			AddEvent();
			// The config is fetched once and reused on later openings.
			if (nicknameConfig==null)
			{
				nicknameConfig = DataConfigManager.GetInstance().GetNicknameData();
			}
			OnRandom();
		}

		private void OnSuccess(AccountInfo obj)
        {
            // The panel hides before success is invoked, so the callback runs with the panel
            // already closed.
            Hide();
			success?.Invoke();
        }

        protected override void OnHide()
        {
            base.OnHide();
			RemoveEvent();
		}


	}
}
