/*
 * Server-down notice that blocks the game. After init it requests the ServerDownAnnouncement
 * notice in Chinese through NetNotice, using the application's coroutine executor. If the reply
 * has no entries, the panel's object is deactivated. Otherwise the object is activated, the first
 * entry's title and content are shown, and severClose is invoked. Confirm quits the application.
 * The panel sits on layer 4 and returns false from OnKeyDown for every key.
 */
using System;
using Script.Manager.Net;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic
{
    public class ServerNoticePanel : CommonPanel
    {
        public Button confirmBtn;
        public Text text;
        Notice.NoticeMessageCallBack notice;
        public Text title;
        public Action severClose;

        void Awake()
        {
            confirmBtn.onClick.AddListener(OnConfirm);
        }

        public override bool OnKeyDown(string keyString)
        {
            return false;
        }

        public override int GetLayerIndex()
        {
            return 4;
        }

        protected override void OnInited()
        {
            base.OnInited();
            Request();
        }

        void OnConfirm()
        {
            Application.Quit();
        }

        void Request()
        {
            // Results arrive only through the OnSuccess and OnError callbacks.
            var req = new Notice.NetNotice(new Notice.NoticeInput(Notice.NoticeLanuage.Chinese, Notice.NoticeType.ServerDownAnnouncement), _gameApplication.GetCoroutineExecutor(), OnSuccess, OnError);
        }

        void OnError(string obj)
        {
        }

        void OnSuccess(Notice.NoticeMessageCallBack obj)
        {
            // A null list and an empty list both close the panel.
            if (obj.datas == null)
            {
                OnClose();
                return;
            }
            if(obj.datas.Count == 0)
            {
                OnClose();
                return;
            }
            notice = obj;
            gameObject.SetActive(true);
            UpdateContext();
            // Invoked only when a notice is shown, and after its text is in place.
            severClose?.Invoke();
        }

        void OnClose()
        {
            gameObject.SetActive(false);
        }


        void UpdateContext()
        {
            if (notice.datas.Count == 0)
            {
                return;
            }
            // Only the first entry is displayed; further entries are ignored.
            title.text = notice.datas[0].title;
            var stringBuilder = new System.Text.StringBuilder();
            // Example: "<p>Line one<br>Line two</p><p>More</p>" splits into "Line one<br>Line two"
            // and "More". These become "Line one\nLine two" followed directly by "More", with no
            // separator between the paragraphs.
            string[] items = notice.datas[0].content.Split(new string[] { "<p>", "</p>" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var item in items)
            {
                stringBuilder.Append(item.Replace("<br>", "\n"));
            }
            text.text = stringBuilder.ToString();
        }
    }
}
