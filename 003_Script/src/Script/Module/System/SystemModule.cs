/*
 * Handles global input and a heartbeat. On init it registers as the network handler for HeartSync
 * and hooks login and logout. Each frame it quits the application when Escape is pressed. On each
 * fixed step it opens the persistent data folder while LeftControl, RightShift and U are all held.
 * After login a per-frame timer adds up elapsed time and sends a HeartSyncMessage every 400 units,
 * unless messages are already queued.
 */
using Script.Manager.Net;
using Script.Module.Account;
using System.Diagnostics;
using DG.Tweening;
using Script.Interfaces;
using UgcCore.TimerCore;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Script.Module.System
{
    public class SystemModule : GameModuleBase, INetCallbackHandler
    {
        /// <summary>
        /// One message instance is reused for every heartbeat.
        /// </summary>
        private readonly HeartSyncMessage message = new HeartSyncMessage();
        
        protected override void OnInited()
        {
            base.OnInited();
            NetManager.GetInstance().RegisterHandler(this);
            GetModule<AccountModule>().LoginSuccessedEvent += OnLoginSuccess;
            GetModule<AccountModule>().LogoutEvent += OnLogout;
            Timer.AddUpdateEvent((t) =>
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    Application.Quit();
                }
            });
            
            Timer.AddFixedUpdateEvent((t) =>
            {
                if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.RightShift) && Input.GetKey(KeyCode.U))
                {
                    Process.Start(Application.persistentDataPath);
                }
            });
        }

        private void OnLogout()
        {
            Timer.RemoveUpdateEvent(HeartSyncTimer);
        }
        
        private void OnLoginSuccess()
        {
            // Removing before adding keeps a single subscription if login fires more than once.
            Timer.RemoveUpdateEvent(HeartSyncTimer);
            Timer.AddUpdateEvent(HeartSyncTimer);
        }

        private float _currentTime;
        private const float HEART_SYNC_DURATION = 400;

        /// <summary>
        /// The check runs before adding the new time, and the overshoot is kept. At 401 it sends
        /// and keeps 1. _currentTime is not reset on logout, so the count resumes after the next
        /// login.
        /// </summary>
        private void HeartSyncTimer(float time)
        {
            if (_currentTime > HEART_SYNC_DURATION)
            {
                _currentTime -= HEART_SYNC_DURATION;
                SendSync();
            }

            _currentTime += time;
        }

        private void SendSync()
        {
            // A heartbeat is skipped, not delayed, when the queue already holds messages; the next
            // one comes after another full period.
            if (NetManager.GetInstance().HasMessageInQueue())
            {
                return;
            }
            NetManager.GetInstance().SendCmdRequest(message);
        }
        
        public CmdId GetCmdId()
        {
            return CmdId.HeartSync;
        }

        public bool ProcessError(int code, string errorMessage)
        {
            // Every error code gets the same true result.
            return true;
        }

        public void ProcessMessage(Newtonsoft.Json.Linq.JToken message)
        {
        }
    }
}
