/*
 * Runs a level in a local test mode that gates uploading. The player must collect every special
 * reward and trigger every revive checkpoint in one run, then pass the level again starting from
 * each checkpoint in turn, ordered by x position. OnLevelPass decides whether to restart from the
 * beginning, start from the next checkpoint, or mark the level uploadable. _reviveList holds the
 * checkpoints still to test and _currentCheckPoint the one under test, which death handling and
 * OnLevelRevive reuse. Each phase change is reported to the UI through UploadLevelTestEvent.
 */
using System.Collections.Generic;
using Script.Events;
using Script.Manager.GameAudio;
using Script.Manager.Level.LevelLoader;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Module.GameReward;
using Script.Module.Revive;
using UgcCore.EventCore;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Script.Manager.Level.LevelPlayTrick
{
    public class LevelPlayUploadTrick:LevelPlayNormalTrick
    {
        /// <summary>
        /// 处理完成信息
        /// </summary>
        private bool _processCompletePanel = false;
        /// <summary>
        /// 检查复活点
        /// </summary>
        private bool _isCheckingRevivePoint;
        /// <summary>
        /// 复活点列表
        /// </summary>
        private List<ReviveCheckPoint> _reviveList;
        /// <summary>
        /// 复活总数
        /// </summary>
        private int _totalReviveCount;

        /// <summary>
        /// 游戏中是否拥有奖励
        /// </summary>
        public bool HasReward { get; private set; }
        
        /// <summary>
        /// 游戏中是否拥有复活点
        /// </summary>
        public bool HasRevivePoint { get; private set; }

        public LevelPlayUploadTrick()
        {
            _levelType = LevelLoader.LevelType.Local;
        }
        protected override void OnLevelInited()
        {
            base.OnLevelInited();
            //处理奖励和复活点
            var reviveList = ObjectManager.GetInstance().GetObjectListByType(ObjectType.ReviveCheckPoint);
            var total = _gameManager.GetModule<RewardModule>().GetTotalSpecialRewardCount();
            HasReward = total != 0;
            // A null list from GetObjectListByType is treated as the level having no revive
            // checkpoints.
            HasRevivePoint = (reviveList!=null);
            DispatchEvent(UploadLevelTestType.ThroughAll);
            //既没有复活点也没有特殊奖励
            if (total == 0&& reviveList == null)
            {
                //触发游戏完成界面
                _processCompletePanel = true;
            }

            //处理奖励
            if (total != 0)
            {
                // Only levels with special rewards listen for pickups; Clear removes the handler.
                _gameManager.GetModule<RewardModule>().GetSpecialRewardEvent += OnGetSpecialReward;
            }

            if (reviveList==null)
            {
                return;
            }
            //处理复活点逻辑
            CalculateReviveCheckPoint();
            // With checkpoints present, the first run is never the final one, because each
            // checkpoint must still be passed from.
            _processCompletePanel = false;
        }

        /// <summary>
        /// 计算复活点
        /// </summary>
        private void CalculateReviveCheckPoint()
        {
            var reviveList = ObjectManager.GetInstance().GetObjectListByType(ObjectType.ReviveCheckPoint);
            if (reviveList==null)
            {
                return;
            }
            _reviveList = new List<ReviveCheckPoint>();
            foreach (var revive in reviveList.Values)
            {
                _reviveList.Add(revive as ReviveCheckPoint);
            }
            // Sorted by ascending x, so the leftmost checkpoint is tested first; x values 40, 10
            // and 25 become the order 10, 25, 40.
            _reviveList.Sort((a,b)=>a.GetPosition().x.CompareTo(b.GetPosition().x));
            // Stored so GetCurrentPointIndex can count how many checkpoints have been started.
            _totalReviveCount = _reviveList.Count;
        }

        protected override float GetReviveDelay()
        {
            return 4f;
        }

        private void OnGetSpecialReward()
        {
            //检查是否已经完成所有特殊奖励
            var rewardModule = _gameManager.GetModule<RewardModule>();

            // With no checkpoints to trigger, collecting the last special reward makes the current
            // run the final one.
            _processCompletePanel = rewardModule.GetSpecialRewardCount() ==
                                    rewardModule.GetTotalSpecialRewardCount() &&
                                    _gameManager.GetModule<ReviveModule>().GetReviveCheckPointCount()==0;
        }

        protected override void OnLevelPass(LevelPassInfo levelPassInfo)
        {
            base.OnLevelPass(levelPassInfo);
            //没有完成特殊奖励
            var rewardModule = _gameManager.GetModule<RewardModule>();
            var reviveModule = _gameManager.GetModule<ReviveModule>();

            // Missing any special reward sends the player back to a full run from the start, with
            // checkpoint progress reset.
            if (rewardModule.GetSpecialRewardCount()!=rewardModule.GetTotalSpecialRewardCount())
            {
                DispatchEvent(UploadLevelTestType.ThroughAll);
                _levelManager.ReplayLevel();
                reviveModule.ResetAll();
                return;
            }

            //存在复活点，需要收集全复活点
            if (!reviveModule.HasTriggerAll())
            {
                // Every checkpoint must be triggered within the same run, otherwise the whole test
                // restarts.
                DispatchEvent(UploadLevelTestType.ThroughAll);
                _levelManager.ReplayLevel();
                reviveModule.ResetAll();
                return;
            }
            
            //有复活点
            if (_reviveList!=null&&_reviveList.Count>0)
            {
                // A countdown that is still running is stopped before it is restarted for the next
                // checkpoint.
                if (_delayStart.IsStart)
                {
                    _delayStart.Stop();
                }

                _isCheckingRevivePoint = true;
                // Each pass takes the next checkpoint and removes it. With three checkpoints, the
                // full run and the passes from the first two each start a new checkpoint run, and
                // passing from the third finally marks the level uploadable.
                _currentCheckPoint = _reviveList[0];
                _levelManager.ReviveLevel();
                _reviveList.RemoveAt(0);
             
                LevelManager.GetInstance().BackgroundColorTo(_currentCheckPoint.TriggeredBackgroundColor);
                DispatchEvent(UploadLevelTestType.StartFromRevivePoint);
                //触发最后一个复活点，不再进入倒计时
                if (_reviveList.Count == 0)
                {
                    // Starting from the last checkpoint marks this as the final run.
                    _processCompletePanel = true;
                }
                _delayStart.Start();
            }
            //没有复活点，直接通过
            else if (_reviveList==null||_reviveList.Count==0)
            {
                // Reached after the level has been passed from every checkpoint, or straight after
                // the full run when the level has none.
                _levelManager.LevelCanBeUpload(true);
            
                _gameApplication.AppUiCanvas.GetUiEventCenter().DispatchEvent(
                    new ProcessCompleteEvent(false,false));
            }
            StopSound();
        }

        protected override void OnPlayerDie()
        {
            base.OnPlayerDie();
            // The countdown to the next start is halted while the player is dead;
            // OnPlayerDieComplete decides how play resumes.
            _delayStart.Stop();
        }

        protected override void OnLevelReplay()
        {
            _delayStart.Stop();
            // Checkpoint progress is discarded and the list is rebuilt from the level's objects
            // before the base replay runs.
            _reviveList?.Clear();
            
            _currentCheckPoint = null;
            _isCheckingRevivePoint = false;
            var reviveModule = _gameManager.GetModule<ReviveModule>();
            reviveModule.ResetAll();
            //重新计算复活点
            CalculateReviveCheckPoint();
            DispatchEvent(UploadLevelTestType.ThroughAll);
            base.OnLevelReplay();
        }
        
        private void DispatchEvent(UploadLevelTestType type)
        {
            // Every phase change uses the same event name; TestType tells the UI which phase is
            // starting.
            var evt = new UploadLevelTestEvent("upload_level_start")
            {
                TestType = type,
                LevelTrick = this
            };
            _gameApplication.AppUiCanvas.GetUiEventCenter().DispatchEvent(evt);
        }

        protected override void Clear()
        {
            base.Clear();
            _gameManager.GetModule<RewardModule>().GetSpecialRewardEvent-=OnGetSpecialReward;
        }

        protected override void OnPlayerDieComplete()
        {
            base.OnPlayerDieComplete();
            // A death during checkpoint testing restarts from the same checkpoint after the delay;
            // a death in the full run restarts the whole level.
            if (_isCheckingRevivePoint)
            {
                DispatchEvent(UploadLevelTestType.StartFromRevivePoint);
                _delayStart.Start();
                _levelManager.ReviveLevel();
            }
            else
            {
                DispatchEvent(UploadLevelTestType.ThroughAll);
                _levelManager.ReplayLevel();
            }
        }

        protected override void OnLevelRevive(int frame)
        { 
            // Always revives at the checkpoint under test, whatever frame is passed.
            ReviveFromReviveCheckPoint(_currentCheckPoint, -1);
        }

        public override bool IsProcessCompletePanel()
        {
            return _processCompletePanel;
        }

        public int GetCurrentPointIndex()
        {
            // Counts the checkpoints already started: with 3 in total and 2 still listed it
            // returns 1. It relies on _reviveList having been built by CalculateReviveCheckPoint,
            // which happens only when the level has checkpoints.
            return _totalReviveCount - _reviveList.Count;
        }
        
    }
}
