/*
 * Runs an adventure level on top of the normal play flow and reports each result to the server.
 * Start hooks a response handler for the AdventureData command. A pass sends a schedule of 100,
 * and a failure sends the death progress capped at 99; both also send the rare and common reward
 * counts. The server reply updates the account's experience, level and coins, then picks which UI
 * event to raise or whether the level restarts by itself. _isReplayLevel links that reply to
 * OnPlayerDieComplete, since the code handles either one arriving first, and ClearWhenQuit
 * detaches the handler.
 */
using System;
using System.Collections.Generic;
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Level.LevelLoader;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Module.Currency;
using Script.Module.GameReward;
using Script.Module.Revive;
using Script.Net;
using UgcCore.EventCore;
using UnityEngine;

namespace Script.Manager.Level.LevelPlayTrick
{
    public class LevelPlayAdventureTrick : LevelPlayNormalTrick
    {
        /// <summary>
        /// Stored best progress for this level as a 0..1 fraction. It is read as OldProgress before
        /// the server reply raises it.
        /// </summary>
        private AdventureLevelData _adventureLevelData;
        /// <summary>
        /// Set by the server reply when a death brings no coin reward and no checkpoint was
        /// triggered. It asks for an automatic replay once the death finishes.
        /// </summary>
        private bool _isReplayLevel;

        private AdventureLevelCallbackMessage _adventureLevelCallbackMessage;
        private NetResponseHandler<AdventureLevelCallbackMessage> _adventureLevelResponse;

        public LevelPlayAdventureTrick(AdventureLevelData adventureLevelData)
        {
            // The level type is set to Internal here; the base class leaves it to each mode.
            _levelType = LevelType.Internal;
            _adventureLevelData = adventureLevelData;
        }

        public override void Start()
        {
            base.Start();
            AddListener();
            _isReplayLevel = false;
        }

        protected override void OnLevelReplay()
        {
            // base.OnLevelReplay resets the scene first. The server is then told a new attempt
            // began, and the pending auto-replay request is cleared so it does not fire again.
            base.OnLevelReplay();
            SendPlayToServer();
            _isReplayLevel = false;
        }

        protected override void OnLevelPass(LevelPassInfo levelPassInfo)
        {
            base.OnLevelPass(levelPassInfo);
            // Stored progress is raised to full before the request, so the reply's final check
            // leaves it at 1.
            _adventureLevelData.Process = 1;
            SendGetAdventureLevelRequest(100);
        }

        protected override void OnLevelFail()
        {
            base.OnLevelFail();
            // base.OnLevelFail has already reported the failure locally. The percentage is capped
            // at 99 so only a pass sends 100; for example 0.996 gives 99, 1.2 gives 120 and then
            // 99, and a negative ratio gives 0.
            int process = Mathf.Clamp((int)(_progress * 100), 0, 99);
            SendGetAdventureLevelRequest(process);
        }

        protected override void OnPlayerDieComplete()
        {
            base.OnPlayerDieComplete();
            // Covers the case where the server reply arrived before the death animation ended and
            // asked for a replay.
            if (_isReplayLevel)
            {
                _levelManager.ReplayLevel();
            }
        }

        protected override void ClearWhenQuit()
        {
            base.ClearWhenQuit();
            RemoveListener();
        }

        private void SendPlayToServer()
        {
            Dictionary<string, string> postData = new Dictionary<string, string>
            {
                { "gameId",_levelId}
            };
            NetManager.GetInstance().SendGetRequest("/game/playGame", postData, PlayCallback);
        }

        private void PlayCallback(UnityEngine.Networking.UnityWebRequest obj)
        {
        }

        private void SendGetAdventureLevelRequest(int schedule)
        {
            // int.Parse throws on a level id that is not a decimal number, so this request needs
            // numeric level ids.
            int gameLevelId = int.Parse(_levelId);
            int rareNum = _gameManager.GetModule<RewardModule>().GetSpecialRewardCount();
            int commonNum = _gameManager.GetModule<RewardModule>().GetRewardCountWithoutSpecial();
            NetManager.GetInstance().SendCmdRequest(new AdventureDataMessage
            {
                gameLevelId = gameLevelId,
                rareNum = rareNum,
                commonNum = commonNum,
                schedule = schedule
            });
        }

        private void AddListener()
        {
            // The null check keeps a single handler per play, so a repeated Start does not add a
            // second subscription.
            if (_adventureLevelResponse == null)
            {
                _adventureLevelResponse = new NetResponseHandler<AdventureLevelCallbackMessage>(CmdId.AdventureData);
                _adventureLevelResponse.OnSuccessEvent += OnAdventureLevelCallback;
            }
        }

        private void RemoveListener()
        {
            if (_adventureLevelResponse != null)
            {
                // Removes the handler registered with NetManager under this command, then drops
                // the local subscription.
                NetManager.GetInstance().RemoveHandler(CmdId.AdventureData);
                _adventureLevelResponse.OnSuccessEvent -= OnAdventureLevelCallback;
                _adventureLevelResponse = null;
            }
        }

        private void OnAdventureLevelCallback(AdventureLevelCallbackMessage message)
        {
            _adventureLevelCallbackMessage = message;
            // _progress is 1 after a pass, so this is true for a cleared level and false for a
            // death.
            bool isProcessComplete = _progress >= 1;
            bool isLevelUP = false;
            var account = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount;
            // Experience and level are changed only when the reply reports gained experience. The
            // new level comes from the server, not from local math.
            if (message.addExp > 0)
            {
                account.roleData.exp = message.exp;
                int oldLevel = account.roleData.level;
                int level = message.level;
                if (level > oldLevel)
                {
                    isLevelUP = true;
                    account.roleData.level = message.level;

                    // The popup type is Checkpoint when the level was cleared and NewProcess when
                    // a death run earned the experience.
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
                    new ProcessCompleteEvent(isLevelUP, _adventureLevelCallbackMessage));
            }
            else
            {
                // On a death run, a coin reward shows the new-best panel and cancels any automatic
                // replay.
                bool isReward = message.coin > 0;
                // OldProgress still holds the stored value because the stored progress is raised
                // only at the end. For example, stored 0.4 and a death at 0.55 give OldProgress 40
                // and CurrentProcess 55.
                NewBestData newBestData = new NewBestData
                {
                    Type = _levelType,
                    IsLevelUp = isLevelUP,
                    Power = _adventureLevelData.Power,
                    CurrentProcess = (int)(_progress * 100),
                    OldProgress = (int)(_adventureLevelData.Process * 100),
                    Message = _adventureLevelCallbackMessage
                };
                if (isReward)
                {
                    _isReplayLevel = false;
                    _gameApplication.AppUiCanvas.GetUiEventCenter()
                        .DispatchEvent(new LevelNewBestEvent(newBestData));
                }
                else if (_gameManager.GetModule<ReviveModule>().GetTriggeredCheckPointCount() > 0)
                {
                    // Without a reward, a triggered checkpoint still shows the panel and leaves
                    // _isReplayLevel unchanged.
                    _gameApplication.AppUiCanvas.GetUiEventCenter()
                        .DispatchEvent(new LevelNewBestEvent(newBestData));
                }
                else
                {
                    // Otherwise the level restarts by itself: right away if the death animation
                    // has finished, or later from OnPlayerDieComplete.
                    _isReplayLevel = true;
                    if (_isDieComplete)
                    {
                        _levelManager.ReplayLevel();
                    }
                }
            }

            // Keeps the higher of the stored and current progress, so the stored best never drops.
            if (_adventureLevelData.Process < _progress)
            {
                _adventureLevelData.Process = _progress;
            }
        }
    }
}
