/*
 * Shows the details of a selected level and starts play. A LevelInfoEvent stores the item and an
 * optional CheckPlay guard, fills LevelItemInfo, hides the author for daily stages and shows the
 * panel on top. Playing dispatches PlayDailyLevel or PlayRemoteLevel, chosen by item type, along
 * with a CheckpointEvent. It also subscribes to level quit so the panel can reopen; either play
 * event hides this panel.
 */
using Script.Events;
using Script.Manager.Level;
using Script.UILogic.Common;
using EventCore = UgcCore.EventCore;

namespace Script.UILogic.RemoteLevel
{
    /// <summary>
    /// 创作关卡详情
    /// </summary>
    public class LevelInfoPanel : CommonPanel
    {
        public LevelItemInfo LevelItemInfo;
        public LevelItemTag LevelItemTag;

        private RemoteLevelListItemBase m_LevelItem;
        /// <summary>
        /// Optional guard from the info event: when it is set and returns false, play is cancelled.
        /// </summary>
        private CheckPlayLevel m_CheckPlay;

        protected override void OnInited()
        {
            base.OnInited();
            AddListener();
        }

        private void AddListener()
        {
            LevelItemInfo.onShow += OnInfoShow;
            LevelItemInfo.onHide += OnInfoClose;
            LevelItemInfo.onPlay += OnPlay;

            _uiEventCenter.AddEventListener("LevelInfoEvent.InfoEvent", OnLevelInfo);
            _uiEventCenter.AddEventListener(PlayRemoteLevelEvent.PlayRemoteLevel, OnPlayRemoteLevel);
            _uiEventCenter.AddEventListener(PlayRemoteLevelEvent.PlayDailyLevel, OnPlayDailyLevel);
        }

        private void RemoveListener()
        {
            LevelItemInfo.onShow -= OnInfoShow;
            LevelItemInfo.onHide -= OnInfoClose;
            LevelItemInfo.onPlay -= OnPlay;

            _uiEventCenter.RemoveListener("LevelInfoEvent.InfoEvent", OnLevelInfo);
            _uiEventCenter.RemoveListener(PlayRemoteLevelEvent.PlayRemoteLevel, OnPlayRemoteLevel);
            _uiEventCenter.RemoveListener(PlayRemoteLevelEvent.PlayDailyLevel, OnPlayDailyLevel);
        }

        private void OnInfoShow()
        {
            Show();
        }

        private void OnInfoClose()
        {
            Hide();
        }

        private void OnPlay(bool isCustom)
        {
            if (null != m_CheckPlay && !m_CheckPlay())
                return;

            var type = PlayRemoteLevelEvent.PlayRemoteLevel;
            if (m_LevelItem is DailyStageItem)
                type = PlayRemoteLevelEvent.PlayDailyLevel;

            _uiEventCenter.DispatchEvent(new PlayRemoteLevelEvent(type, m_LevelItem));
            UgcCore.EventCore.UIEventDispatcher.GetInstance().Dispatch(new CheckpointEvent(m_LevelItem, true, "praise"));

            // This subscribes on every play. When a guard is set, OnLevelPlayQuit neither
            // unsubscribes nor reopens the panel.
            LevelManager.GetInstance().LevelPlayQuitEvent += OnLevelPlayQuit;
        }

        private void OnLevelPlayQuit()
        {
            if (null == m_CheckPlay)
            {
                LevelManager.GetInstance().LevelPlayQuitEvent -= OnLevelPlayQuit;
                // Fills the details in again from the stored item before reshowing.
                LevelItemInfo.Show(m_LevelItem);
                Show();
            }
        }

        private void OnLevelInfo(EventCore.CoreEvent obj)
        {
            var levelInfoEvent = obj as LevelInfoEvent;
            m_LevelItem = levelInfoEvent.Item;
            m_CheckPlay = levelInfoEvent.CheckPlay;
            LevelItemInfo.Show(levelInfoEvent.Item);
            if (m_LevelItem is DailyStageItem)
            {
                LevelItemInfo.SetAuthorActive(false);
            }
            else
            {
                LevelItemInfo.SetAuthorActive(true);
            }

            LevelItemTag.Hide();

            Show();
        }

        private void OnPlayRemoteLevel(EventCore.CoreEvent obj)
        {
            Hide();
        }

        private void OnPlayDailyLevel(EventCore.CoreEvent obj)
        {
            Hide();
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Becoming the last sibling makes the panel draw above its siblings.
            transform.SetAsLastSibling();
        }
    }
}
