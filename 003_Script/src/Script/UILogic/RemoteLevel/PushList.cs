/*
 * Accumulates pushed levels across pages in one list. OnPush shows the list and resets the scroll
 * position when toggled on, and hides it when toggled off. Reflash clears the list and sends a
 * request. DownReflash requests more without clearing. Each reply appends unseen levels, raises
 * maxPage by one, and redraws the whole list.
 */
using System.Collections.Generic;
using Script.Config;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Net;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.RemoteLevel
{
    public class PushList : RemoteLevelListBase
    {
        /// <summary>
        /// Holds all pages received since the last Reflash. Each reply skips items that Contains
        /// already finds.
        /// </summary>
        private List<RemoteLevelInfo> RemoteLevelInfos = new List<RemoteLevelInfo>();
        private NetResponseHandler<GetRemotePushLevelCallbackMessage> m_RemotePushLevelResponse;

        public void Destroy()
        {
            RemoteLevelInfos.Clear();
            // Passes -1 as the list type, as the reply handler does, with the now-empty list.
            SetList(-1, RemoteLevelInfos);
        }

        public void OnPush(bool isOn)
        {
            if (isOn)
            {
                // The click sound plays only when the toggle turns on.
                AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
                OnShow();
                ResetVerticalPostion();
            }
            else
            {
                OnHide();
            }
        }

        protected override void OnInit()
        {
            base.OnInit();
            AddListener();
        }

        protected override void OnShow()
        {
            base.OnShow();
        }

        protected override void OnHide()
        {
            base.OnHide();
        }

        protected override void Reflash()
        {
            if(RemoteLevelInfos != null)
            {
                RemoteLevelInfos.Clear();
            }
            SendCmdRequest();
        }

        protected override void UpReflash()
        {
            currentPage = 0;
            // Resetting maxPage to 0 means paging is driven only by replies. After a reset the
            // first reply makes maxPage 1. DownReflash then moves currentPage from 0 to 1, which
            // is not past 1, so another request goes out.
            maxPage = 0;
            Reflash();
        }

        protected override void DownReflash()
        {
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
            SendCmdRequest();
        }

        private void SendCmdRequest()
        {
            // The request carries no page number. Paging here only decides whether another request
            // is sent.
            var message = new GetRemotePushLevelMessage();
            NetManager.GetInstance().SendCmdRequest(message);
        }

        private void AddListener()
        {
            if (m_RemotePushLevelResponse == null)
            {
                m_RemotePushLevelResponse = new NetResponseHandler<GetRemotePushLevelCallbackMessage>(CmdId.RemotePushLevel);
                m_RemotePushLevelResponse.OnSuccessEvent += OnRemotePushLevelCallback;
            }
        }

        private void RemoveListener()
        {
            if (m_RemotePushLevelResponse != null)
            {
                m_RemotePushLevelResponse.OnSuccessEvent -= OnRemotePushLevelCallback;
                NetManager.GetInstance().RemoveHandler(CmdId.RemotePushLevel);
            }
        }

        private void OnRemotePushLevelCallback(GetRemotePushLevelCallbackMessage data)
        {
            // A null reply or null datas skips the list update, but the indicators below are still
            // turned off.
            if (data != null && data.datas != null)
            {
                for (int i = 0; i < data.datas.Count; i++)
                {
                    var item = data.datas[i];
                    if (!RemoteLevelInfos.Contains(item))
                    {
                        RemoteLevelInfos.Add(item);
                    }
                }
                // Each reply that has data allows one more DownReflash page, whatever the number
                // of items it added.
                maxPage++;
                SetList(-1, RemoteLevelInfos);
            }
            SetReflash(false);
            SetLoading(false);
        }
    }
}
