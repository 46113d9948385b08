/*
 * Wraps the social requests: viewing another player, paging the follow and fans lists, and
 * following, unfollowing and liking a player. Each public call creates its request handler once,
 * hooks that handler's events, sends, and then subscribes OnNetworkSendError so that a failed send
 * shows a connection alert. Most reply callbacks then remove that subscription again. Results
 * reach the UI through this module's events, and follow, unfollow and like errors also show a
 * prompt.
 */
using System;
using Newtonsoft.Json.Linq;
using Script.Interfaces;
using Script.Manager.Net;
using Script.Net;
using Script.UILogic.Common;
using Script.UILogic.Component;

namespace Script.Module.Friend
{
    public class FriendModule : GameModuleBase
    {
        /// <summary>
        /// Each handler is built on first use and then reused; its constructor registers it with
        /// NetManager.
        /// </summary>
        private GetOtherPlayerRequest _getOtherPlayerRequest;
        /// <summary>
        /// The follow list and the fans list share one class, told apart by CmdId
        /// GetFollowListMessage and GetFunsMessage.
        /// </summary>
        private GetFollowListRequest followListReq;
        private GetFollowListRequest fansListReq;
        /// <summary>
        /// Follow and unfollow share one class, told apart by CmdId FollowPlayerMessage and
        /// CancelFollowMessage.
        /// </summary>
        private FollowPlayerRequest followPlayerRequest;
        private FollowPlayerRequest unfollowPlayerRequest;
        private LikePlayerRequest likePlayerRequest;

        /// <summary>
        /// Holds the last follow-list page received; fansMessage below holds the last fans page.
        /// </summary>
        public FollowCallbackMessage followMessage { get; set; }
        public FollowCallbackMessage fansMessage { get; set; }
        public event Action<FollowCallbackMessage> OnRecvFollow;
        public event Action<FollowCallbackMessage> OnRecvFans;

        /// <summary>
        /// Raised with the account id and true after a follow, or false after an unfollow.
        /// </summary>
        public event Action<long, bool> OnFollowSuccess;

        /// <summary>
        /// Raised with the error code and true for a failed follow, or false for a failed unfollow.
        /// </summary>
        public event Action<int, bool> OnFollowError;

        #region 好友详情页逻辑

        /// <summary>
        /// Receives the error code and a translated message from NetError.
        /// </summary>
        public event Action<int, string> OtherPlayerFailed;
        public event Action<GetOtherPlayerCallbackMessage> OtherPlayerSuccess;

        #endregion

        #region 网络请求错误

        /// <summary>
        /// Unsubscribes itself first, so one send failure shows a single OK/Cancel alert with no
        /// callbacks; the next request subscribes it again.
        /// </summary>
        private void OnNetworkSendError()
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            Alert.ShowWithKey("net_connect_error", AlertShowType.OK_Cancel, null, null, AlertStyle.Default);
        }

        private void OnRequestError(int code)
        {
        }

        #endregion

        #region 好友详情

        /// <summary>
        /// Requests another player's details by account id; the result arrives through
        /// OtherPlayerSuccess or OtherPlayerFailed.
        /// </summary>
        public void GetOtherPlayer(long accId)
        {
            // The handler is built once, so its event hooks are added only once.
            if (null == _getOtherPlayerRequest)
            {
                _getOtherPlayerRequest = new GetOtherPlayerRequest();
                _getOtherPlayerRequest.OnSuccessEvent += OnOtherPlayerSuccess;
                _getOtherPlayerRequest.OnErrorEvent += OnOtherPlayerError;
            }

            _getOtherPlayerRequest.Send(accId);
            // Removing before adding keeps at most one OnNetworkSendError subscription from this
            // module, however many requests are sent.
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        private void OnOtherPlayerSuccess(GetOtherPlayerCallbackMessage msg)
        {
            OtherPlayerSuccess?.Invoke(msg);
        }

        private void OnOtherPlayerError(int code, string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            // NetError turns the raw error into display text before listeners see it.
            OtherPlayerFailed?.Invoke(code, NetError.GetTranslateErrorMessage(code, error));
        }

        #endregion

        #region 关注列表/粉丝列表
        public void GetFollowList(int pageNo, int pageSize)
        {
            if (null == followListReq)
            {
                followListReq = new GetFollowListRequest(CmdId.GetFollowListMessage);
                followListReq.OnRecvEvent += OnRecvFollowList;
                followListReq.OnErrorEvent += OnRequestError;
            }

            // The page number and page size are sent as given.
            followListReq.Send(pageNo, pageSize);
            NetManager.GetInstance().NetworkSendErrorEvent-= OnNetworkSendError;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        private void OnRecvFollowList(FollowCallbackMessage obj)
        {
            // A reply means the send went through, so the send-error alert hook is dropped.
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            // The page is cached before the event, so listeners and later readers of followMessage
            // see the same page.
            followMessage = obj;
            OnRecvFollow?.Invoke(obj);
        }


        public void GetFansList(int pageNo, int pageSize)
        {
            if (null == fansListReq)
            {
                fansListReq = new GetFollowListRequest(CmdId.GetFunsMessage);
                fansListReq.OnRecvEvent += OnRecvFansList;
                fansListReq.OnErrorEvent += OnRequestError;
            }

            fansListReq.Send(pageNo, pageSize);
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        private void OnRecvFansList(FollowCallbackMessage obj)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            fansMessage = obj;
            OnRecvFans?.Invoke(obj);
        }

        /// <summary>
        /// Sends a follow for accId; the outcome arrives through OnFollowSuccess or OnFollowError
        /// with true.
        /// </summary>
        public void FollowPlayer(long accId)
        {
            if (null == followPlayerRequest)
            {
                followPlayerRequest = new FollowPlayerRequest(CmdId.FollowPlayerMessage);
                followPlayerRequest.OnSuccessEvent += OnFollowPlayerSuccess;
                followPlayerRequest.OnErrorEvent += OnFollowPlayerError;
            }

            followPlayerRequest.Send(accId);
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        /// <summary>
        /// The accId here comes from the server reply, not from the call.
        /// </summary>
        private void OnFollowPlayerSuccess(long accId)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            OnFollowSuccess?.Invoke(accId, true);
        }

        private void OnFollowPlayerError(int code, string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            // Listeners get only the code, and the prompt shows, in its upper position, the
            // localization key that NetError derives from the code and message.
            OnFollowError?.Invoke(code, true);
            PromptText.ShowWithKey(NetError.GetErrorMessageKey(code, error), PromptTextPosition.Up);
        }

        /// <summary>
        /// Mirrors FollowPlayer through its own handler and reports false in both events.
        /// </summary>
        public void UnFollowPlayer(long accId)
        {
            if (null == unfollowPlayerRequest)
            {
                unfollowPlayerRequest = new FollowPlayerRequest(CmdId.CancelFollowMessage);
                unfollowPlayerRequest.OnSuccessEvent += OnUnFollowPlayerSuccess;
                unfollowPlayerRequest.OnErrorEvent += OnUnFollowPlayerError;
            }

            unfollowPlayerRequest.Send(accId);
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        private void OnUnFollowPlayerSuccess(long accId)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            OnFollowSuccess?.Invoke(accId, false);
        }

        private void OnUnFollowPlayerError(int code, string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            OnFollowError?.Invoke(code, false);
            PromptText.ShowWithKey(NetError.GetErrorMessageKey(code, error), PromptTextPosition.Up);
        }

        #endregion

        public event Action<LikePlayerCallbackMessage> OnLikeSuccess;
        public event Action<int> OnLikeError;

        /// <summary>
        /// Same pattern as following: success passes the whole parsed reply, and errors pass only
        /// the code plus a prompt.
        /// </summary>
        public void LikePlayer(long accId)
        {
            if (null == likePlayerRequest)
            {
                likePlayerRequest = new LikePlayerRequest();
                likePlayerRequest.OnSuccessEvent += OnLikePlayerSuccess;
                likePlayerRequest.OnErrorEvent += OnLikePlayerError;
            }

            likePlayerRequest.Send(accId);
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkSendError;
        }

        private void OnLikePlayerSuccess(LikePlayerCallbackMessage msg)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            OnLikeSuccess?.Invoke(msg);
        }

        private void OnLikePlayerError(int code, string error)
        {
            NetManager.GetInstance().NetworkSendErrorEvent -= OnNetworkSendError;
            OnLikeError?.Invoke(code);
            PromptText.ShowWithKey(NetError.GetErrorMessageKey(code, error), PromptTextPosition.Up);
        }
    }
    
    /// <summary>
    /// 获取关注列表/粉丝列表
    /// </summary>
    class GetFollowListRequest : INetCallbackHandler
    {
        public event Action<int> OnErrorEvent;
        public event Action<FollowCallbackMessage> OnRecvEvent;
        
        /// <summary>
        /// The constructor, which is the only one, always replaces this initial value with the
        /// given command.
        /// </summary>
        private CmdId cmdId = CmdId.GetFollowListMessage;
        public FollowCallbackMessage receiveMessage;
      
        /// <summary>
        /// Registers itself with NetManager on construction; GetCmdId then reports the command
        /// passed in.
        /// </summary>
        public GetFollowListRequest(CmdId cmd)
        {
            cmdId = cmd;
            NetManager.GetInstance().RegisterHandler(this);
        }
        public void Send(int pageNo, int pageSize)
        {
            NetManager.GetInstance().SendCmdRequest(new GetFollowListMessage(cmdId, pageNo, pageSize));
        }
        
        public CmdId GetCmdId()
        {
            return cmdId;
        }

        /// <summary>
        /// Forwards only the code, drops the server message, and returns false.
        /// </summary>
        public bool ProcessError(int code, string errorMessage)
        {
            OnErrorEvent?.Invoke(code);
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            // Parses the reply with Newtonsoft and keeps it in receiveMessage before raising
            // OnRecvEvent.
            receiveMessage = message.ToObject<FollowCallbackMessage>();
            OnRecvEvent?.Invoke(receiveMessage);
        }
    }

    /// <summary>
    /// 关注/取消关注
    /// </summary>
    class FollowPlayerRequest : INetCallbackHandler
    {
        public event Action<int, string> OnErrorEvent;
        public event Action<long> OnSuccessEvent;
        
        /// <summary>
        /// This default is replaced by the command passed to the constructor.
        /// </summary>
        public CmdId cmdId=CmdId.FollowPlayerMessage;
        public FollowPlayerRequest(CmdId cmdId)
        {
            this.cmdId = cmdId;
            NetManager.GetInstance().RegisterHandler(this);
        }
        
        public void Send(long accId)
        {
            NetManager.GetInstance().SendCmdRequest(new FollowPlayerMessage(accId,cmdId));
        }
        public CmdId GetCmdId()
        {
            return cmdId;
        }

        /// <summary>
        /// Passes both the code and the message on, then returns false.
        /// </summary>
        public bool ProcessError(int code, string errorMessage)
        {
            OnErrorEvent?.Invoke(code, errorMessage);
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            // Only the account id from the reply reaches OnSuccessEvent.
            var res=message.ToObject<FollowPlayerCallbackMessage>();
            OnSuccessEvent?.Invoke(res.accId);
        }
    }
    
    /// <summary>
    /// 获取好友详情
    /// </summary>
    class GetOtherPlayerRequest : INetCallbackHandler
    {
        public event Action<int, string> OnErrorEvent;
        public event Action<GetOtherPlayerCallbackMessage> OnSuccessEvent;

        public GetOtherPlayerRequest()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }

        public void Send(long accId)
        {
            NetManager.GetInstance().SendCmdRequest(new GetOtherPlayerMessage(accId));
        }

        public CmdId GetCmdId()
        {
            // Uses a fixed command, unlike the follow handlers, which take theirs as a constructor
            // argument.
            return CmdId.GetOtherPlayerMessage;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            OnErrorEvent?.Invoke(code, errorMessage);
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            var res = message.ToObject<GetOtherPlayerCallbackMessage>();
            OnSuccessEvent?.Invoke(res);
        }
    }

    /// <summary>
    /// Sends a LikePlayerMessage and reports CmdId.LikeMessage; success passes the whole parsed
    /// reply, and errors pass the code and message.
    /// </summary>
    class LikePlayerRequest : INetCallbackHandler
    {
        public event Action<int, string> OnErrorEvent;
        public event Action<LikePlayerCallbackMessage> OnSuccessEvent;

        public LikePlayerRequest()
        {
            NetManager.GetInstance().RegisterHandler(this);
        }

        public void Send(long accId)
        {
            NetManager.GetInstance().SendCmdRequest(new LikePlayerMessage(accId));
        }

        public CmdId GetCmdId()
        {
            return CmdId.LikeMessage;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            OnErrorEvent?.Invoke(code, errorMessage);
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            var res = message.ToObject<LikePlayerCallbackMessage>();
            OnSuccessEvent?.Invoke(res);
        }
    }
}
