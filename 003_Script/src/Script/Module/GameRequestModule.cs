/*
 * Sends four kinds of command request (remote level, power info, power purchase and share) and
 * hands each reply to a public Action field. Each request method builds its NetResponseHandler on
 * first use and keeps it, so later calls reuse the same handler for that CmdId. Every call also
 * adds OnNetworkSendError to NetManager's send-error event, and that handler removes the
 * subscription again when the event fires.
 */
using System;
using Script.Manager;
using Script.Manager.Net;
using Script.Net;
using Script.UILogic;

namespace Script.Module
{
	using Script.UILogic.Component;
	public class GameRequestModule : GameModuleBase
	{
	    /// <summary>
        /// 获取关卡数据
        /// </summary>
        private NetResponseHandler<GetRemoteLevelCallbackMessage> m_RemoteLevelResponse;
        public Action<GetRemoteLevelCallbackMessage> OnRemoteLevelCallback;
        public GameRequestModule()
        {
        }
        public void GetRemoteLevel( GetRemoteLevel1Message message)
        {
            // The handler is created before the first send and then kept, so its success lambda is
            // attached only once. Replies are forwarded to OnRemoteLevelCallback and are dropped
            // when that field is null; assigning the field replaces any earlier listener.
            if (m_RemoteLevelResponse == null)
            {
                m_RemoteLevelResponse                =  new NetResponseHandler<GetRemoteLevelCallbackMessage>(CmdId.RemoteLevel1);
                m_RemoteLevelResponse.OnErrorEvent   += OnRequestError;
                m_RemoteLevelResponse.OnSuccessEvent += (GetRemoteLevelCallbackMessage data) => { OnRemoteLevelCallback?.Invoke(data);};
            }
            NetManager.GetInstance().SendCmdRequest(message);
            // Added on every call. If three requests add it, one send-error event runs it three
            // times, and each run removes one subscription, so none are left.
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }




        /// <summary>
		/// 获取体力信息
		/// </summary>
		private NetResponseHandler<GetPowerCallbackMessage> m_PowerResponse;
        public Action<GetPowerCallbackMessage>              OnGetPowerCallback;
		public void GetPowerMessage()
		{
			if (m_PowerResponse == null)
			{
				m_PowerResponse = new NetResponseHandler<GetPowerCallbackMessage>(CmdId.GetPowerMessage);
				m_PowerResponse.OnErrorEvent   += OnRequestError;
				m_PowerResponse.OnSuccessEvent += (GetPowerCallbackMessage data) => { OnGetPowerCallback?.Invoke(data);};
			}
			NetManager.GetInstance().SendCmdRequest(new GetPowerMessage());
			NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
		}
        
        /// <summary>
        /// 购买体力
        /// </summary>
        private NetResponseHandler<GetBuyPowerCallbackMessage> m_BuyPowerRequest;
        public Action<GetBuyPowerCallbackMessage>  OnBuyPowerCallback;
        public void GetBuyPowerMessage()
        {
            if (m_BuyPowerRequest == null)
            {
                m_BuyPowerRequest = new NetResponseHandler<GetBuyPowerCallbackMessage>(CmdId.GetBuyPowerMessage);
                m_BuyPowerRequest.OnErrorEvent   += OnRequestError;
                m_BuyPowerRequest.OnSuccessEvent += (GetBuyPowerCallbackMessage data) => { OnBuyPowerCallback?.Invoke(data);};
            }
            NetManager.GetInstance().SendCmdRequest(new GetBuyPowerMessage());
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        /// <summary>
		/// 分享
		/// </summary>
		private NetResponseHandler<GetShareCallbackMessage> m_ShareResponse;
		public Action<GetShareCallbackMessage>       OnShareCallback;
		public void GetShareMessage(int _id)
		{
			if (m_ShareResponse == null)
			{
				m_ShareResponse = new NetResponseHandler<GetShareCallbackMessage>(CmdId.ShareMessage);
				m_ShareResponse.OnErrorEvent   += OnRequestError;
				m_ShareResponse.OnSuccessEvent += (GetShareCallbackMessage data) => { OnShareCallback?.Invoke(data);};
			}
			NetManager.GetInstance().SendCmdRequest(new GetShareMessage(){id = _id});
			NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
		}

        /// <summary>
        /// Only undoes the subscription made by a request method; no request state or callback is
        /// touched.
        /// </summary>
        private void OnNetworkSendError()
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
        }
		private void OnRequestError(int code, String errorMessage)
		{
		}
	}
}
