/*
 * Lists the levels of one player account. Show stores the account id and activates the list.
 * Reflash sends a RemoteLevel2 request carrying the id as both the query and the account, 10 per
 * page, then re-lays out the content. The handler is created in OnInit, and every reply goes
 * straight to SetList. Pull-up refresh does nothing.
 */
using System.Collections;
using Script.Config;
using Script.Manager.Net;
using Script.Net;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.RemoteLevel
{
    public class OtherPlayerList : RemoteLevelListBase
    {
        /// <summary>
        /// Excluded from Unity serialization. It is set only through Show.
        /// </summary>
        [System.NonSerialized]
        public long AccId;

        private NetResponseHandler<GetRemoteLevelCallbackMessage> m_RemoteLevelResponse2;

        public void Show(long accId)
        {
            AccId = accId;
            OnActive(true);
        }
        protected override void Reflash()
        {
            var message = new GetRemoteLevel2Message()
            {
                type = RemoteLevelType.PLAYER.ToString(),
                q = AccId.ToString(),
                accId = AccId,
                pageSize = 10,
                pageNo = currentPage,
            };
            NetManager.GetInstance().SendCmdRequest(message);
            // StartCoroutine needs an active object, so the re-layout is skipped while the list is
            // hidden.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(ReLayout());
            }
        }

        IEnumerator ReLayout()
        {
            var fitter = Content.GetComponent<ContentSizeFitter>();
            if (fitter)
            {
                // Turning the ContentSizeFitter off for one frame and back on makes it recalculate
                // the content size after new items are added.
                fitter.enabled = false;
                yield return null;
                fitter.enabled = true;
            }
        }


        protected override void OnInit()
        {
            base.OnInit();
            AddListener();
        }

        //上拉刷新
        protected override void UpReflash()
        {

        }

        //下拉刷新
        protected override void DownReflash()
        {
            if (currentPage <= maxPage)
            {
                // Unlike LevelList, this does not turn loading on. It still stops once currentPage
                // passes maxPage.
                currentPage++;
            }
            if (currentPage > maxPage)
            {
                SetLoading(false);
                return;
            }
            Reflash();
        }

        //显示
        protected override void OnShow()
        {
            base.OnShow();
        }
        //隐藏
        protected override void OnHide()
        {
            base.OnHide();
        }

        #region 事件监听

        private void AddListener()
        {
            // The null check means the handler and its subscription are created only on the first
            // init.
            if (m_RemoteLevelResponse2 == null)
            {
                m_RemoteLevelResponse2 = new NetResponseHandler<GetRemoteLevelCallbackMessage>(CmdId.RemoteLevel2);
                m_RemoteLevelResponse2.OnSuccessEvent += OnRemoteLevelCallback;
            }
        }

        private void RemoveListener()
        {
            if (m_RemoteLevelResponse2 == null)
            {
                m_RemoteLevelResponse2.OnSuccessEvent -= OnRemoteLevelCallback;
                NetManager.GetInstance().RemoveHandler(CmdId.RemoteLevel2);
            }
        }

        private void OnRemoteLevelCallback(GetRemoteLevelCallbackMessage data)
        {
            // No type filter is applied here, and the refresh and loading indicators are not reset
            // after a reply.
            SetList(data);
        }
        #endregion
    }
}
