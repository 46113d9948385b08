/*
 * Sends one play-game request for a level id and reports the outcome through a callback. A reply
 * gives (true, -1), a server error gives (false, code), and a lost network gives (false, 0). The
 * constructor registers the handler with NetManager and subscribes to its unavailable event.
 * Whichever outcome comes first unsubscribes and removes the PlayGame handler, so each instance
 * serves a single request.
 */
using Newtonsoft.Json.Linq;
using Script.Interfaces;
using Script.Manager.Net;

namespace Script.Manager.Level
{

    public class LevelPlayRequest : INetCallbackHandler
    {
        private int _levelId;

        public LevelPlayRequest(int levelId)
        {
            _levelId = levelId;
            NetManager.GetInstance().RegisterHandler(this);
            NetManager.GetInstance().NetworkUnavailableEvent += OnNetUnavailable;
        }

        /// <summary>
        /// Stays null until Send runs, so an outcome that arrives before Send reaches no caller.
        /// </summary>
        private System.Action<bool,int> _levelPlayResultEvent;

        private void OnNetUnavailable()
        {
            NetManager.GetInstance().NetworkUnavailableEvent -= OnNetUnavailable;
            NetManager.GetInstance().RemoveHandler(CmdId.PlayGame);
            _levelPlayResultEvent?.Invoke(false,0);
        }

        public CmdId GetCmdId()
        {
            return CmdId.PlayGame;
        }
        
        /// <summary>
        /// The callback is stored before the request goes out, so a reply that comes back at once
        /// still finds it.
        /// </summary>
        public void Send(System.Action<bool,int> resultEvent)
        {
            _levelPlayResultEvent = resultEvent;
            NetManager netManager = NetManager.GetInstance();
            netManager.SendCmdRequest(new PlayGameMessage()
            {
              gameId = _levelId 
            });
        }

        /// <summary>
        /// The callback gets the server's code, and the cleanup matches the other two outcomes.
        /// </summary>
        public bool ProcessError(int code ,string errorMessage)
        {
            _levelPlayResultEvent?.Invoke(false,code);
            NetManager.GetInstance().NetworkUnavailableEvent -= OnNetUnavailable;
            NetManager.GetInstance().RemoveHandler(CmdId.PlayGame);
            return false;
        }

        public void ProcessMessage(JToken message)
        {
            _levelPlayResultEvent?.Invoke(true,-1);
            NetManager.GetInstance().NetworkUnavailableEvent -= OnNetUnavailable;
            NetManager.GetInstance().RemoveHandler(CmdId.PlayGame);
        }
    }
}
