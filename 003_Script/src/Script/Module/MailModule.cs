/*
 * Relays mail list and mail use replies to public events. Both response handlers are built with
 * the instance, and OnInited, which Init runs only once, attaches lambdas that raise the success
 * or failure event for each command. Subscribers receive nothing before Init has run.
 */
using Script.Manager.Net;
using Script.Net;
using System;
using UnityEngine;

namespace Script.Module
{
	public class MailModule : GameModuleBase
	{
		public event Action<MailListCallbackMessage> OnMailListSuccess;
		public event Action<int, string> OnMailListFail;

		public event Action<UseMaiCallBackMessage> OnMailUseSuccess;
		public event Action<int, string> OnMailUseFail;

		private NetResponseHandler<MailListCallbackMessage> mailListHandler = new NetResponseHandler<MailListCallbackMessage>(CmdId.MailList);
		private NetResponseHandler<UseMaiCallBackMessage> useMailHandler = new NetResponseHandler<UseMaiCallBackMessage>(CmdId.UseMail);

		protected override void OnInited()
		{
			mailListHandler.OnSuccessEvent += (MailListCallbackMessage msg) => { OnMailListSuccess?.Invoke(msg); };		
			mailListHandler.OnErrorEvent += (int code, string message) => { OnMailListFail?.Invoke(code, message); };

			useMailHandler.OnSuccessEvent += (UseMaiCallBackMessage msg) => { OnMailUseSuccess?.Invoke(msg); };
			useMailHandler.OnErrorEvent += (int code, string message) => { OnMailUseFail?.Invoke(code, message); };
		}

		
	}

}
