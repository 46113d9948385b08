/*
 * Heads-up counter of collected rewards, kept as two totals. Both reset when a level starts
 * playing, is replayed or leaves edit mode. Each reward event from RewardModule adds one to the
 * special total if its SrcId is in SpecialSrcIDList, otherwise to the normal total, and the texts
 * update at once. The counter is hidden in edit state and shown in play state.
 */
using Script.Config;
using Script.Manager.Level;
using Script.Manager.Object.ObjectData;
using Script.Module.GameReward;
using Script.UILogic.MainUILogic;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// UI——得分计数
namespace Script.UI
{
    public class RewardCount : MainUI
    {
        // 普通得分
        private int _count = 0;

        // 特殊得分
        private int _specialCount = 0;

        // 列表中的SrcId视为特殊得分物体，剩余得分物体视为普通得分物体
        public List<int> SpecialSrcIDList = new List<int>();

        // UI: 普通得分
        public Text RewardCountText;

        // UI: 特殊得分
        public Text SpecialRewardCountText;

        // 初始化
        protected override void OnInited()
        {
            base.OnInited();
            LevelManager.GetInstance().LevelPlayEvent += OnClear;
            Script.Manager.Game.GameManager.GetInstance().GetModule<RewardModule>().GetRewardEvent += OnGetReward;
            LevelManager.GetInstance().LevelReplayEvent += OnClear;
            LevelManager.GetInstance().LevelEditQuitEvent += OnClear;
        }

        // 清空记录
        private void OnClear()
        {
            // Resetting also redraws, so both texts show 0 right away.
            _count = 0;
            _specialCount = 0;
            UpdateView();
        }

        // 记录更新，更新显示
        private void UpdateView()
        {
            RewardCountText.text = _count.ToString();
            SpecialRewardCountText.text = _specialCount.ToString();
        }

        // UI事件：获得得分
        private void OnGetReward(RewardData obj)
        {
            // Each event counts as one whatever the reward: with the list {5}, SrcId 5 raises the
            // special total and SrcId 7 the normal one. Contains scans the list linearly.
            if (SpecialSrcIDList.Contains(obj.SrcId))
            {
                _specialCount++;
            }
            else
            {
                _count++;
            }
            UpdateView();
        }

        // UI事件：关卡编辑状态
        protected override void OnEditState()
        {
            Visible = false;
        }

        // UI事件：关卡运行状态
        protected override void OnPlayState()
        {
            Visible = true;
        }

        // 隐藏
        public void Hide()
        {
            Visible = false;
        }
    }
}
