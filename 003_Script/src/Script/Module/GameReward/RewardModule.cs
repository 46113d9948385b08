/*
 * Tracks reward pickups during level play. Each LevelPlayEvent resets the counters and waits for
 * the level handler's LevelLoadedEvent, which then subscribes to every Reward object's pickup
 * event; a replay only resets the counters. Counts are split by the special reward id read from
 * the level_data config, both for rewards placed in the level and for rewards picked up.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic;

namespace Script.Module.GameReward
{
    public class RewardModule : GameModuleBase
    {
        private Dictionary<int, EditObject> _rewarObjectList;
        private int _specialRewardId;
        private int _gotTotalRewardCount;
        private int _gotSpecialRewardCount;
        public event Action<RewardData> GetRewardEvent;
        public event Action GetSpecialRewardEvent;

        protected override void OnInited()
        {
            base.OnInited();
            GetManager<LevelManager>().LevelPlayEvent += OnLevelPlay;
            GetManager<LevelManager>().LevelReplayEvent += OnLevelReplay;
            _specialRewardId = GetManager<DataConfigManager>().GetConfigData<LevelConfigData>("level_data")
                .SpecialRewardId;
        }

        private void OnLevelReplay()
        {
            _gotTotalRewardCount = 0;
            _gotSpecialRewardCount = 0;
        }

        private void OnLevelPlay()
        {
            // The load handler unsubscribes itself when it fires, so each play hooks its reward
            // objects once.
            GetManager<LevelManager>().GetLevelHandler().LevelLoadedEvent += OnObjectLoadedComplete;
            _gotTotalRewardCount = 0;
            _gotSpecialRewardCount = 0;
        }

        private void OnObjectLoadedComplete()
        {
            GetManager<LevelManager>().GetLevelHandler().LevelLoadedEvent -= OnObjectLoadedComplete;
            _rewarObjectList = ObjectManager.GetInstance().GetObjectList<Reward>();
            // A null list adds no pickup hooks, so the pickup counts stay at zero.
            if (_rewarObjectList == null)
            {
                return;
            }

            foreach (var targetObject in _rewarObjectList.Values)
            {
                var rewardObject = targetObject as Reward;
                rewardObject.GetRewardEvent += OnGetReward;
            }
        }

        /// <summary>
        /// Counts placed rewards whose source id equals the special id; for example, 5 rewards with
        /// 2 special give 2 here and 3 from GetTotalRewardCount.
        /// </summary>
        public int GetTotalSpecialRewardCount()
        {
            int rewardCount = 0;
            var rewardObjects = ObjectManager.GetInstance().GetObjectListByType(ObjectType.Reward);
            if (null == rewardObjects) return 0;

            foreach (var rewardObject in rewardObjects.Values)
            {
                if (rewardObject.GetSrcId() == _specialRewardId)
                {
                    rewardCount++;
                }
            }

            return rewardCount;
        }


        /// <summary>
        /// Counts placed rewards whose source id differs from the special id.
        /// </summary>
        public int GetTotalRewardCount()
        {
            int rewardCount = 0;
            var rewardObjects = ObjectManager.GetInstance().GetObjectListByType(ObjectType.Reward);
            if (null == rewardObjects) return 0;

            foreach (var rewardObject in rewardObjects.Values)
            {
                if (rewardObject.GetSrcId() != _specialRewardId)
                {
                    rewardCount++;
                }
            }

            return rewardCount;
        }
        public int GetSpecialRewardId()
        {
            return _specialRewardId;
        }

        /// <summary>
        /// Every pickup increments the total and raises GetRewardEvent; the special count rises
        /// only for the special id, while GetSpecialRewardEvent fires on every pickup.
        /// </summary>
        private void OnGetReward(RewardData obj)
        {
            _gotTotalRewardCount++;
            GetRewardEvent?.Invoke(obj);
            if (obj.SrcId == _specialRewardId)
            {
                _gotSpecialRewardCount++;
            }
            GetSpecialRewardEvent?.Invoke();
        }

        /// <summary>
        /// Pickups minus special pickups; for example, 7 collected with 2 special gives 5.
        /// </summary>
        public int GetRewardCountWithoutSpecial()
        {
            return _gotTotalRewardCount - _gotSpecialRewardCount;
        }


        public int GetSpecialRewardCount()
        {
            return _gotSpecialRewardCount;
        }
    }
}
