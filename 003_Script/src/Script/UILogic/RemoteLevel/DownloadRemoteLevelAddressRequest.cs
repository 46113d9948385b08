/*
 * Asks the server for the download address of one remote level and reports the parsed reply or an
 * error text through callbacks. The constructor registers the instance with NetManager as the
 * handler for CmdId.RemoteLevelAddress. Send stores the level info and both callbacks, then sends
 * the level id as a string. Replies reach ProcessMessage or ProcessError, which pass back the
 * stored info, so a second Send before a reply replaces the info and callbacks set by the first.
 */
using System;
using Newtonsoft.Json.Linq;
using Script.Interfaces;
using Script.Manager;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Net;
using Script.UILogic.Component;

namespace Script.UILogic.RemoteLevel
{
    /// <summary>
    /// 下载链接
    /// </summary>
    public class DownloadRemoteLevelAddressRequest : INetCallbackHandler
    {
        private Action<RemoteLevelInfo, DownloadRemoteAddressMessage> SuccessAction;
        private Action<RemoteLevelInfo, string> ErrorAction;
        private RemoteLevelInfo _info;

        public DownloadRemoteLevelAddressRequest()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }

        public void Send(RemoteLevelInfo info, Action<RemoteLevelInfo, DownloadRemoteAddressMessage> successAction,
            Action<RemoteLevelInfo, string> errorAction)
        {
            _info = info;
            SuccessAction = successAction;
            ErrorAction = errorAction;
            RemoteDownloadAddressMessage messsage = new RemoteDownloadAddressMessage();
            messsage.gameLevelId = info.id.ToString();
            NetManager.GetInstance().SendCmdRequest(messsage);
        }


        public CmdId GetCmdId()
        {
            return CmdId.RemoteLevelAddress;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            // The numeric error code is turned into translated text before the error callback
            // receives it.
            ErrorAction?.Invoke(_info, NetError.GetTranslateErrorMessage(code));
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            DownloadRemoteAddressMessage msg = null;
            try
            {
                // If the JSON can't be converted, the exception message goes to ErrorAction and
                // SuccessAction is not called.
                msg = message.ToObject<DownloadRemoteAddressMessage>();
            }
            catch (Exception e)
            {
                ErrorAction?.Invoke(_info, e.Message);
                return;
            }

            SuccessAction?.Invoke(_info, msg);
        }
    }
}
