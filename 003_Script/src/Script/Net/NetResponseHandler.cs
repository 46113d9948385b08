/*
 * Generic handler that registers itself with NetManager when constructed. It turns a reply payload
 * into T and forwards results and errors through events.
 */
using System;
using Script.Interfaces;
using Script.Manager.Net;
using Newtonsoft.Json.Linq;

namespace Script.Net
{
    public class NetResponseHandler<T> : INetCallbackHandler
    {
        public T receiveMessage;

        public event Action<T> OnSuccessEvent;
        public event Action<int, string> OnErrorEvent;

        private CmdId cmdId;

        public NetResponseHandler(CmdId cmd)
        {
            cmdId = cmd;
            // Registration happens here, before any event is subscribed. A reply that arrives
            // before subscription is still stored in receiveMessage but raises nothing.
            NetManager.GetInstance().RegisterHandler(this);
        }

        CmdId INetCallbackHandler.GetCmdId()
        {
            return cmdId;
        }

        bool INetCallbackHandler.ProcessError(int code, string errorMessage)
        {
            OnErrorEvent?.Invoke(code, errorMessage);
            return false;
        }

        void INetCallbackHandler.ProcessMessage(JToken message)
        {
            receiveMessage = message.ToObject<T>();
            OnSuccessEvent?.Invoke(receiveMessage);
        }
    }
}
