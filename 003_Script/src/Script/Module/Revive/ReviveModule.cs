/*
 * Tracks revive checkpoints in the level being played and the player's revive count. After a level
 * play starts, it counts the checkpoints, subscribes to each one's trigger event and caches the
 * color blocks. Each trigger moves that checkpoint to the end of a recency list and recomputes the
 * background color to restore. Replay and quit clear the list, and each level revive spends one
 * point from the account's role data, which is clamped at zero.
 */
using System.Collections.Generic;
using UnityEngine;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;
using Script.Module.Account;


namespace Script.Module.Revive
{
    public class ReviveModule : GameModuleBase
    {
        /// <summary>
        /// Ordered from oldest to newest trigger with no duplicates; the last element is the
        /// current revive point.
        /// </summary>
        public List<ReviveCheckPoint> _lastTriggeredPoint;
        /// <summary>
        /// Set from the object list on init, in ResetAll and whenever a local count is requested;
        /// stays 0 when the level has no checkpoint list.
        /// </summary>
        private int _reviveCheckPointCount = 0;
        /// <summary>
        /// Color blocks taken from the object manager at level init and scanned on each background
        /// calculation.
        /// </summary>
        private Dictionary<int,EditObject> _backgroundBlock;
        private Color _triggeredBackgroundColor;
        
        protected override void OnInited()
        {
            base.OnInited();

            _lastTriggeredPoint = new List<ReviveCheckPoint>();
            var levelManager = LevelManager.GetInstance();
            levelManager.LevelPlayInitedEvent += OnLevelInited;
            levelManager.LevelPlayQuitEvent += OnLevelQuit;
            levelManager.LevelReviveEvent += OnLevelRevive;
            levelManager.LevelReplayEvent += OnLevelReplay;
        }

        private void OnLevelReplay()
        {
            _lastTriggeredPoint.Clear();
        }

        private void OnLevelRevive(int f)
        {
            // Spends a point only when one is left, so a revive at zero points leaves the count at
            // zero.
            if (GetRevivePoint() > 0) AddRevivePoint(-1);
        }

        private void OnLevelQuit()
        {
            _lastTriggeredPoint.Clear();
        }

        private void OnLevelInited()
        {
            ParseReviveCheckPoint();
            _backgroundBlock = ObjectManager.GetInstance().GetObjectListByType(ObjectType.ColorBlock);
        }

        private void ParseReviveCheckPoint()
        {
            _reviveCheckPointCount = 0;
            var list = ObjectManager.GetInstance().GetObjectListByType(ObjectType.ReviveCheckPoint);
            // A level without a checkpoint list leaves the count at zero and subscribes nothing.
            if (list == null) return;
            _reviveCheckPointCount = list.Count;
            foreach (var kp in list)
            {
                // Entries are used as ReviveCheckPoint without a null check, so this list must
                // hold only that type.
                var checkpoint = kp.Value as ReviveCheckPoint;
                checkpoint.TriggerReviveEvent += OnTriggeredRevive;
            }
        }

        public void ResetAll()
        {
            
            var list = ObjectManager.GetInstance().GetObjectListByType(ObjectType.ReviveCheckPoint);
            if (list == null) return;
            _reviveCheckPointCount = list.Count;
            foreach (var kp in list)
            {
                var checkpoint = kp.Value as ReviveCheckPoint;
                // Returns each checkpoint to its playable state and clears the trigger history, so
                // HasTriggerAll is false again for a level that has checkpoints.
                checkpoint.RestoreToPlay();
            }

            _lastTriggeredPoint.Clear();
        }

        private void OnTriggeredRevive(ReviveCheckPoint reviveCheckPoint)
        {
            // Removing before adding keeps one entry per checkpoint and makes a re-triggered point
            // the latest: with A then B triggered, touching A again gives B, A.
            if (_lastTriggeredPoint.Contains(reviveCheckPoint))
            {
                _lastTriggeredPoint.Remove(reviveCheckPoint);
            }
            _lastTriggeredPoint.Add(reviveCheckPoint);
            
            CaculateBackground(reviveCheckPoint);
        }

        public ReviveCheckPoint GetLastTriggeredPoint()
        {
            return _lastTriggeredPoint.Count > 0 ? _lastTriggeredPoint[_lastTriggeredPoint.Count - 1] : null;
        }
        
        public int GetReviveCheckPointCount()
        {
            return _reviveCheckPointCount;
        }

        public int GetLocalReviveCheckPointCount()
        {
            // Re-reads the level's objects before answering, whereas GetReviveCheckPointCount
            // returns the value cached at the last parse.
            ParseReviveCheckPoint();
            return _reviveCheckPointCount;
        }

        public int GetTriggeredCheckPointCount()
        {
            return _lastTriggeredPoint.Count;
        }

        /// <summary>
        /// Relies on the list holding distinct checkpoints; with zero checkpoints and none
        /// triggered, it returns true.
        /// </summary>
        public bool HasTriggerAll()
        {
            return GetReviveCheckPointCount() == GetTriggeredCheckPointCount();
        }

        /// <summary>
        /// 复活角色
        /// </summary>
        public void Revive()
        {
            // Asks the level manager to revive with -1; if that raises LevelReviveEvent,
            // OnLevelRevive spends a point.
            LevelManager.GetInstance().ReviveLevel(-1);
        }
        
        /// <summary>
        /// 获取复活次数
        /// </summary>
        /// <returns></returns>
        public int GetRevivePoint()
        {
            return _gameManager.GetModule<AccountModule>().CurrentAccount.roleData.relivePoint;
        }

        public bool GetCanRevive()
        {
            return GetRevivePoint() > 0;
        }

        /// <summary>
        /// 设置复活次数
        /// </summary>
        /// <param name="revive">复活次数</param>
        public void SetRevivePoint(int revive)
        {
            // Clamps at zero: 1 point plus AddRevivePoint(-3) gives max(0, -2) = 0.
            revive = Mathf.Max(0, revive);
            _gameManager.GetModule<AccountModule>().CurrentAccount.roleData.relivePoint = revive;
        }

        public void AddRevivePoint(int revive)
        {
            SetRevivePoint(GetRevivePoint() + revive);
        }

        public Color GetTriggeredBackgroundColor()
        {
            return _triggeredBackgroundColor;
        }
        
        /// <summary>
        /// Starts from the level's background color, then picks the color block with the greatest x
        /// that is still left of the checkpoint. For example, blocks at x 2, 5 and 9 with a
        /// checkpoint at 7 give the block at 5. A block at the same x as the checkpoint is skipped,
        /// and when no block lies to the left, the level color stays.
        /// </summary>
        public void CaculateBackground(ReviveCheckPoint checkpoint)
        {
            _triggeredBackgroundColor = LevelManager.GetInstance().BackgroundColor;
            
            if (checkpoint == null || _backgroundBlock == null || _backgroundBlock.Count == 0) return;
            EditObject backgroundEditObject = null;
            foreach (var backgroundBlock in _backgroundBlock)
            {
                if(backgroundBlock.Value == null) continue;
                if (checkpoint.GetPosition().x > backgroundBlock.Value.GetPosition().x)
                {
                    if (backgroundEditObject == null)
                    {
                        backgroundEditObject = backgroundBlock.Value;
                    }
                    else
                    {
                        if (backgroundEditObject.GetPosition().x < backgroundBlock.Value.GetPosition().x)
                        {
                            backgroundEditObject = backgroundBlock.Value;
                        }
                    }
                    
                }
            }

            if (backgroundEditObject != null)
            {
                // Reads the chosen block's data as ColorBlockData, and its current color becomes
                // the color restored on revive.
                _triggeredBackgroundColor = (backgroundEditObject.GetData() as ColorBlockData).currentColor;
                
            }

        }
    }
}
