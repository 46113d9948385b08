/*
 * Lets the player submit an activation code and handles the server's answer. OnShow lazily builds
 * a single response handler for CmdId.AccountActivity and subscribes to its success and error
 * events. OnConfirm sends the code, and OnSuccess either closes the panel and fires
 * activatySuccess or shows an alert.
 */
using Script.Manager.Game;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Net;
using Script.UILogic.Component;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;
using System;
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Config;
using Script.Module.Resource;

namespace Script.UILogic.Account{
	public class ActivationPanel : CommonPanel
	{
		private NetResponseHandler<ActivityReceiveCallbackMessage> producerHander;
		public InputField inputField;
		public Button onConfirm;
		public Action activatySuccess;
		protected override void OnInited()
		{
			base.OnInited();
			onConfirm.onClick.AddListener(OnConfirm);
		}

		protected override void OnShow() {
			base.OnShow();
			// The handler is created only when none exists, so reopening the panel does not add
			// duplicate subscriptions. A successful activation clears it, and the next show builds
			// a new one.
			if ( producerHander==null)
			{
				producerHander = new NetResponseHandler<ActivityReceiveCallbackMessage>(CmdId.AccountActivity);
				producerHander.OnSuccessEvent += OnSuccess;
				producerHander.OnErrorEvent += OnError;
			}
		}

		public override bool OnKeyDown(string keyString)
		{
			return true;
		}

		private void OnError(int code, string msg)
		{
			Debug.Log(code + " " + msg);
			Alert.ShowWithKey("net_connect_fail");
		}

		private void OnSuccess(ActivityReceiveCallbackMessage obj)
		{
			// A false flat keeps the panel and its handler open so another code can be tried.
			if (obj.flat )
			{
				activatySuccess?.Invoke();
				RemoveEvent();
				Hide();
			}
			else
			{
				Alert.Show("激活码无效");
			}
		}


		public void OnConfirm()
		{
			// Empty input sends nothing, but whitespace-only text is still sent.
			if (string.IsNullOrEmpty(inputField.text))
			{
				return;
			}
			NetManager.GetInstance().SendCmdRequest(new AccountActivityMessage()
				                                        {activityCode  = inputField.text});
			
			
		}
		
		
		private void RemoveEvent()
		{
			NetManager.GetInstance().RegisterHandler(producerHander);
			producerHander.OnSuccessEvent -= OnSuccess;
			producerHander.OnErrorEvent -= OnError;
			producerHander = null;
		}
	}
}
