/*
 * Sends registration commands and builds a new AccountInfo from the server's reply. The reply
 * supplies account name, id, phone and email, but not the password, so Send keeps the password in
 * pwd until ProcessMessage copies it into the new account. Subscribers get either that AccountInfo
 * or the numeric error code.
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
    class RegisterRequest:INetCallbackHandler
    {
        public event Action<int> RegisterErrorEvent;
        public event Action<AccountInfo> RegisterSuccessEvent;
        public AccountInfo NewAccountInfo;

        /// <summary>
        /// Holds only the most recent password; a second Send before the first reply arrives
        /// overwrites it, so any reply gets the last password sent.
        /// </summary>
        private string pwd;

        public RegisterRequest()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }

        public void Send(string userName, string password)
        {
            pwd = password;
            NetManager.GetInstance().SendCmdRequest(new RegisterMessage(userName, password));
        }
        public void Send(string userName, string password,string code,AccountRegisterType type)
        {
            pwd = password;
            NetManager.GetInstance().SendCmdRequest(new RegisterMessage(userName, password,code, (int)type));
        }
        public CmdId GetCmdId()
        {
            return CmdId.Register;
        }

        /// <summary>
        /// Only the code reaches subscribers; errorMessage is not passed on.
        /// </summary>
        public bool ProcessError(int code,string errorMessage)
        {
            RegisterErrorEvent?.Invoke(code);
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            Net.RegisterCallbackMessage callbackMessage = message.ToObject<Net.RegisterCallbackMessage>();
            NewAccountInfo = new AccountInfo();
            NewAccountInfo.Id = callbackMessage.accName;
            NewAccountInfo.Index = callbackMessage.accId;
            NewAccountInfo.Password = pwd;
            NewAccountInfo.phone = callbackMessage.phone;
            NewAccountInfo.email = callbackMessage.email;
            RegisterSuccessEvent?.Invoke(NewAccountInfo);
        }
    }
}
