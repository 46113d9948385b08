/*
 * Base for level lists filled through GameRequestModule's shared remote-level event. The event is
 * subscribed while shown and unsubscribed on hide. Because several lists share the event, each
 * reply is applied only when its type equals m_RemoteLevelType, which a subclass sets in its
 * Reflash.
 */
using Script.Config;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Module;
using Script.Net;

namespace Script.UILogic.RemoteLevel
{
    public class LevelList : RemoteLevelListBase
    {
        /// <summary>
        /// Stays -1 until a subclass's Reflash assigns a type.
        /// </summary>
        protected int m_RemoteLevelType = -1;

        protected override void OnShow()
        {
            base.OnShow();
            AddListener();
        }

        protected override void OnHide()
        {
            base.OnHide();
            RemoveListener();
        }
        protected override void UpReflash()
        {
            currentPage = 0;
            Reflash();
        }

        protected override void DownReflash()
        {
            // For example, with maxPage 2 and currentPage 1, the page becomes 2 and is requested.
            // With currentPage 2, it becomes 3, which is past maxPage, so loading is turned off
            // and nothing is sent.
            if (currentPage <= maxPage)
            {
                currentPage++;
                SetLoading(true);
            }
            if (currentPage > maxPage)
            {
                SetLoading(false);
                return;
            }
            Reflash();
        }
        #region 事件
        private void AddListener()
        {
            GameManager.GetInstance().GetModule<GameRequestModule>().OnRemoteLevelCallback += OnRemoteLevelCallback;
        }
        private void RemoveListener()
        {
            GameManager.GetInstance().GetModule<GameRequestModule>().OnRemoteLevelCallback -= OnRemoteLevelCallback;
        }
        private void OnRemoteLevelCallback(GetRemoteLevelCallbackMessage data)
        {
            if (m_RemoteLevelType == data.type)
            {
                // The reply fills the list, then both the refresh and loading indicators are
                // turned off.
                SetList(data);
                SetReflash(false);
                SetLoading(false);
            }
        }
        #endregion
    }
}
