/*
 * Runs a level loaded from the server and reports progress with the LevelProgress command. Each
 * death compares the reached percentage with the user's saved schedule to choose between the
 * new-best panel and an automatic replay, then sends the progress. A pass sends progress too, but
 * only when the pass info asks for the complete panel. In that case a one-shot response handler
 * applies the experience, level and coins from the reply.
 */
using System;
using System.Collections.Generic;
using Script.Events;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Level.LevelLoader;
using Script.Manager.Level.LevelResult;
using Script.Manager.Net;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Module.Revive;
using Script.Net;
using UgcCore.EventCore;
using UgcCore.Interfaces;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore;
using UnityEngine;
using UnityEngine.Profiling;


namespace Script.Manager.Level.LevelPlayTrick
{
    public class LevelPlayRemoteTrick : LevelPlayNormalTrick
    {
        private RemoteLevelInfo _remoteLevelInfo;
        private bool _isDailyLevel;

        /// <summary>
        /// Set on death when no new best was reached and no checkpoint was triggered.
        /// OnPlayerDieComplete then replays the level.
        /// </summary>
        private bool _isReplayLevel;

        private NetResponseHandler<AdventureLevelCallbackMessage> _remoteLevelResponse;

        public LevelPlayRemoteTrick(RemoteLevelInfo remoteLevelInfo, bool daily)
        {
            _remoteLevelInfo = remoteLevelInfo;
            _levelType = LevelType.Remote;
            _author = remoteLevelInfo.creator;
            // Daily levels are reported with type 2, others with 0.
            _isDailyLevel = daily;
        }

        public override void Start()
        {
            base.Start();
            _isReplayLevel = false;
        }

        protected override void OnLevelReplay()
        {
            base.OnLevelReplay();
            SendPlayToServer();
            _isReplayLevel = false;
        }

        protected override void OnLevelPass(LevelPassInfo levelPassInfo)
        {
            base.OnLevelPass(levelPassInfo);
            // The response handler is added just before the request and removed once its reply is
            // handled, so each such pass gets one reply handled.
            if (levelPassInfo.ProcessCompletePanel)
            {
                AddListener();
                SendProgress();
            }
        }

        private void AddListener()
        {
            if (_remoteLevelResponse == null)
            {
                _remoteLevelResponse = new NetResponseHandler<AdventureLevelCallbackMessage>(CmdId.LevelProgress);
                _remoteLevelResponse.OnSuccessEvent += OnRemoteLevelCallback;
            }
        }

        private void RemoveListener()
        {
            if (_remoteLevelResponse != null)
            {
                NetManager.GetInstance().RemoveHandler(CmdId.LevelProgress);
                _remoteLevelResponse.OnSuccessEvent -= OnRemoteLevelCallback;
                _remoteLevelResponse = null;
            }
        }

        private void OnRemoteLevelCallback(AdventureLevelCallbackMessage message)
        {
            // _progress is 1 only after a pass.
            bool isProcessComplete = _progress >= 1;
            bool isLevelUP = false;
            AccountInfo account = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount;
            if (message.addExp > 0)
            {
                account.roleData.exp = message.exp;
                int oldLevel = account.roleData.level;
                int level = message.level;
                // The level comes from the server reply, and the level-up popup shows only when it
                // is above the stored one.
                if (level > oldLevel)
                {
                    isLevelUP = true;
                    account.roleData.level = message.level;
                    LevelUpData levelUpData = new LevelUpData
                    {
                        Type = isProcessComplete ? LevelUpType.Checkpoint : LevelUpType.NewProcess,
                        OldLevel = oldLevel,
                        NewLevel = level
                    };
                    _gameApplication.AppUiCanvas.GetUiEventCenter()
                        .DispatchEvent(new LevelUpEvent("LevelUpEvent.Show", levelUpData));
                }
            }

            if (message.coin > 0)
            {
                _gameManager.GetModule<CurrencyModule>().AddCurrency(CurrencyType.Coin, message.coin);
            }

            if (isProcessComplete)
            {
                _gameApplication.AppUiCanvas.GetUiEventCenter().DispatchEvent(
                    new ProcessCompleteEvent(isLevelUP, message));
            }
            
            // Detaches the handler so the next qualifying pass can add a fresh one.
            RemoveListener();
        }

        protected override void OnPlayerDie()
        {
            // base.OnPlayerDie has already computed _progress and reported the failure.
            base.OnPlayerDie();
            
            // Built before userSchedule is updated, so OldProgress holds the previous best.
            NewBestData newBestData = new NewBestData
            {
                Type = _levelType,
                IsLevelUp = false,
                Power = 0,
                CurrentProcess = (int)(_progress * 100),
                OldProgress = _remoteLevelInfo.userSchedule,
            };
            // Compares whole percentages. For example, saved 30 and progress 0.42 give 42 > 30,
            // which is a new best, and 42 becomes the saved schedule.
            if (_remoteLevelInfo.userSchedule < (int)(_progress * 100))
            {
                _remoteLevelInfo.userSchedule = (int)(_progress * 100);
                _isReplayLevel = false;
                _gameApplication.AppUiCanvas.GetUiEventCenter()
                    .DispatchEvent(new LevelNewBestEvent(newBestData));
            }
            else if (_gameManager.GetModule<ReviveModule>().GetTriggeredCheckPointCount() > 0)
            {
                _gameApplication.AppUiCanvas.GetUiEventCenter()
                    .DispatchEvent(new LevelNewBestEvent(newBestData));
            }
            else
            {
                // Decided locally during OnPlayerDie, without waiting for a server reply.
                _isReplayLevel = true;
            }

            SendProgress();
        }

        protected override void OnPlayerDieComplete()
        {
            base.OnPlayerDieComplete();
            if (_isReplayLevel)
            {
                _levelManager.ReplayLevel();
            }
        }

        private void SendPlayToServer()
        {
            Dictionary<string, string> postData = new Dictionary<string, string>
            {
                {"gameId", _levelId}
            };
            NetManager.GetInstance().SendGetRequest("/game/playGame", postData, PlayCallback);
        }

        private void PlayCallback(UnityEngine.Networking.UnityWebRequest obj)
        {
        }

        private void SendProgress()
        {
            // No report is sent without a level id.
            if(string.IsNullOrEmpty(_levelHandler.LevelId))
            {
                return;
            }
            // Progress is clamped to 0..1 and then truncated: 0.999 gives 99, 1.3 gives 100.
            int p = (int)(Mathf.Clamp(_progress, 0, 1) * 100);
            LevelProgress levelProgress = new LevelProgress
            {
                gameId = int.Parse(_levelHandler.LevelId),
                schedule = p,
                type = _isDailyLevel ? 2 : 0
            };
            NetManager.GetInstance().SendCmdRequest(levelProgress);
        }
    }
}
