/*
 * Sends profile-update and board commands and hands each reply to subscribers as a raw JObject.
 * Both kinds of request share one handler registered for CmdId.UpdatePlayerData, so their replies
 * arrive on the same events.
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
    class UpdatePlayerRequest:INetCallbackHandler
    {
        public event Action<int,string> OnErrorEvent;
        public event Action<JObject> OnSuccessEvent;
        public UpdatePlayerRequest()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }

        public void Send(string icon,string roleImg, string nickName, string desc, string roleEquip)
        {
            NetManager.GetInstance().SendCmdRequest(new UpdatePlayerMessage(icon, roleImg,nickName, desc, roleEquip));
        }

        /// <summary>
        /// Uses its own message type, but its reply still comes back through ProcessMessage and
        /// OnSuccessEvent.
        /// </summary>
        public void SendBoard(int board)
        {
           NetManager.GetInstance().SendCmdRequest(new SetPlayerBoardMessage(board));
        }

        public CmdId GetCmdId()
        {
            return CmdId.UpdatePlayerData;
        }

        public bool ProcessError(int code,string errorMessage)
        {
            OnErrorEvent?.Invoke(code,errorMessage);
            return false;
        }

        /// <summary>
        /// No typed message is used, so a partial update passes on only the keys the server
        /// returned.
        /// </summary>
        public void ProcessMessage(JToken message)
        {
            JObject data = message.ToObject<JObject>();
            OnSuccessEvent?.Invoke(data);
        }
    }
}
