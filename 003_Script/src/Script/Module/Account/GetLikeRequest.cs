/*
 * Sends a get-like command through NetManager and passes the server's reply, or its error code and
 * message, on to subscribers as events. Registering in the constructor is what lets NetManager
 * route replies for CmdId.GetLikeMessage to ProcessMessage and ProcessError.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Script.Interfaces;
using Script.Manager.Net;
using Script.Manager.Storage;
using System;
using UnityEngine;

namespace Script.Module.Account
{
    class GetLikeRequest : INetCallbackHandler
    {
        public event Action<int, string> OnErrorEvent;
        public event Action<Net.GetLikeCallbackMessage> OnSuccessEvent;
        public GetLikeRequest()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }
    
        public void Send()
        {
            NetManager.GetInstance().SendCmdRequest(new GetLikeMessage());
        }



        public CmdId GetCmdId()
        {
            return CmdId.GetLikeMessage;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            OnErrorEvent?.Invoke(code, errorMessage);
            return false;
        }

        /// <summary>
        /// The whole reply becomes one GetLikeCallbackMessage; with no subscriber it is dropped.
        /// </summary>
        public void ProcessMessage(JToken message)
        {
            Net.GetLikeCallbackMessage data = message.ToObject<Net.GetLikeCallbackMessage>();

            OnSuccessEvent?.Invoke(data);
        }
    }
}
