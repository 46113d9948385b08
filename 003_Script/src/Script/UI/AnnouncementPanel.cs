/*
 * Shows the announcement window with two tabs, game notices and activities, and keeps their "new"
 * markers in sync. Notices are fetched with a NetNotice request on init, on login and on every
 * show. OnNoticeSuccess sizes a pool of cloned AnnouncementItem rows to the response and maps each
 * row to its message in noticeDic. Selecting a row goes through OnChange to OnNoticeClick, which
 * renders the text and records the notice as read in local storage. Activity rows come from
 * activityPanel's menu and only refresh the activity marker, and every marker change ends in
 * ReflashNewIcon, which broadcasts the combined flag.
 */
using UnityEngine.UI;
using UnityEngine;
using Script.UILogic.Common;
using System.Collections.Generic;
using I2.Loc;
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Game;
using Script.Module.GameReward;
using System.Text;
using System;
using Script.Module.Account;
using Notice;
using Script.Events;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;

namespace Script.UI
{
    //公告界面
    public class AnnouncementPanel : CommonPanel
    {
        public Button closeBtn;
        public Image background;
        /// <summary>
        /// Template row; CreateItem clones it under the template's own parent.
        /// </summary>
        public AnnouncementItem item;
        public RectTransform parent;
        public Toggle notice;
        public Toggle activity;
        public GameObject AnnouncementGo;
        public ActivityPanel activityPanel;
        public Text tilte;
        public Text context;
        private List<AnnouncementItem> activityItems = new List<AnnouncementItem>();
        private List<AnnouncementItem> nocticeItems = new List<AnnouncementItem>();
        /// <summary>
        /// Maps each notice row to the message it shows; rebuilt on every successful response, so
        /// OnNoticeClick only works for rows from the latest response.
        /// </summary>
        private Dictionary<AnnouncementItem, NoticeMessage> noticeDic = new Dictionary<AnnouncementItem, NoticeMessage>();
        /// <summary>
        /// Read history loaded at login; null until then, and OnNoticeSuccess builds no rows while
        /// it is null.
        /// </summary>
        private NoticeMessageReadUserData readUserData;
        /// <summary>
        /// True when the last response held at least one notice not found in the read history.
        /// </summary>
        private bool noticeHaveNew;
        private bool isFirst = true;
        private bool noClickNoticeFirst = true;

        protected override void OnInited()
        {
            base.OnInited();
            closeBtn.onClick.AddListener(OnClose);
            // The backdrop gets its own Button with no visual transition, so a click outside the
            // window hides it without the close sound that closeBtn plays.
            var closeButton = background.gameObject.AddComponent<Button>();
            closeButton.transition = Selectable.Transition.None;
            closeButton.onClick.AddListener(Hide);

            notice.onValueChanged.AddListener(OnNoticeState);
            activity.onValueChanged.AddListener(OnActivityState);
            _gameManager.GetModule<AccountModule>().LoginSuccessedEvent += OnLogin;

            activityPanel.OnRedPoint += OnActivityRedPoint;
            // Sends a notice request and selects the first row left from an earlier response; on
            // first init the list is empty, so only the request happens.
            OnFirstNoticeToggle();
        }

        private void OnDestroy()
        {
            // Removes the login handler added in OnInited.
            GameManager.GetInstance().GetModule<AccountModule>().LoginSuccessedEvent -= OnLogin;
        }

        private void OnActivityRedPoint(bool active)
        {
            // Called when the activity panel reports a red point change; sets the tab marker and
            // broadcasts the combined flag.
            activity.transform.Find("newIcon").gameObject.SetActive(active);
            ReflashNewIcon();
        }
        private bool GetActivityRedPoint()
        {
            // True when the current role data lists any activity red point.
            return GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount.roleData.GetActivityRedPoints().Count > 0;
        }
        private void OnLogin()
        {
            // Same storage key that OnNoticeClick saves to after marking a notice read.
            readUserData = LocalStorageManager.GetInstance().GetUserData<NoticeMessageReadUserData>("notice_message_read_data");
            //获取游戏公告协议
            new NetNotice(new NoticeInput(NoticeLanuage.Chinese, NoticeType.GameAnnouncement), _gameApplication.GetCoroutineExecutor(), OnNoticeSuccess, OnNoticeError);
        }

        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);
            Hide();
        }

        protected override void OnShow()
        {
            // After the request, the activity tab is opened: if its toggle is already on,
            // assigning isOn would not raise onValueChanged, so the panel is shown directly;
            // otherwise assigning it raises OnActivityState, which shows it.
            base.OnShow();
            //获取游戏公告协议
            new NetNotice(new NoticeInput(NoticeLanuage.Chinese, NoticeType.GameAnnouncement), _gameApplication.GetCoroutineExecutor(), OnNoticeSuccess, OnNoticeError);
            //默认显示活动
            if(activity.isOn)
                activityPanel.Show();
            else
                activity.isOn = true;
            // Uses the flag from the previous response; the new request's result updates it again
            // in OnNoticeSuccess.
            UpdateNoticeState();
        }

        protected override void OnHide()
        {
            base.OnHide();
            // The activity sub-panel is hidden together with this window.
            activityPanel.Hide();
        }
        /// <summary>
        /// Shared by notice and activity rows; the callback for a row switching off is ignored, and
        /// whichever tab is on picks the handler.
        /// </summary>
        private void OnChange(bool isOn, AnnouncementItem item)
        {
            if (isOn == false)
                return;
            if (notice.isOn)
                OnNoticeClick(item);
            else
                OnActivityClick(item);
        }
        private AnnouncementItem CreateItem()
        {
            var go = Instantiate(item);
            go.OnInitialized();
            go.onChange = OnChange;
            // False keeps the template's local layout instead of its world position.
            go.gameObject.transform.SetParent(item.transform.parent, false);
            return go;
        }
        private void OnFirstNoticeToggle()
        {
            //获取游戏公告协议
            new NetNotice(new NoticeInput(NoticeLanuage.Chinese, NoticeType.GameAnnouncement), _gameApplication.GetCoroutineExecutor(), OnNoticeSuccess, OnNoticeError);
            if (nocticeItems.Count > 0)
            {
                // If the first row is already on, assigning isOn would not fire onChange, so
                // OnNoticeClick is called directly; otherwise turning it on fires OnChange, which
                // reaches OnNoticeClick while the notice tab is on. All other rows are then
                // switched off.
                if (nocticeItems[0].toggle.isOn)
                {
                    OnNoticeClick(nocticeItems[0]);
                }
                else
                    nocticeItems[0].toggle.isOn = true;
                for (int i = 1; i < nocticeItems.Count; i++)
                {
                    nocticeItems[i].toggle.isOn = false; 
                }
            }
        }
        //请求数据
        private void OnNoticeState(bool arg0)
        {
            // Turning the notice tab on reselects the first notice, hides the activity panel and
            // shows the notice content; turning it off only hides the content.
            if (arg0)
            {
                OnFirstNoticeToggle();
                activityPanel.Hide(); 
                AnnouncementGo.SetActive(true);
            }
            else
            {
                AnnouncementGo.SetActive(false);
            }
        }
        //公告请求失败
        private void OnNoticeError(string obj)
        {

        }
        //公告请求成功
        private void OnNoticeSuccess(NoticeMessageCallBack obj)
        {
            //第一次进入未登录不会初始化userdata
            if(readUserData == null)
            {
                noticeHaveNew = false;
                notice.transform.Find("newIcon").gameObject.SetActive(false);
                return;
            }
            // Grows or shrinks the row pool to the response size: 3 rows and 5 notices add 2
            // clones; 5 rows and 2 notices destroy the last 3.
            while (nocticeItems.Count < obj.datas.Count)
            {
                nocticeItems.Add(CreateItem());
            }
            while (nocticeItems.Count > obj.datas.Count)
            {
                var item = nocticeItems[nocticeItems.Count - 1];
                nocticeItems.Remove(item);
                Destroy(item.gameObject);
            }
            noticeDic.Clear();
            noticeHaveNew = false;
            // Row i shows notice i; any notice missing from the read history sets noticeHaveNew
            // and the row's marker.
            for(int i = 0; i < obj.datas.Count; i++)
            {
                noticeDic.Add(nocticeItems[i], obj.datas[i]);
                if (readUserData.CheckRead(obj.datas[i]))
                {
                    nocticeItems[i].SetNewIcon(false);
                }
                else
                {
                    noticeHaveNew = true;
                    nocticeItems[i].SetNewIcon(true);
                }
                nocticeItems[i].SetText(obj.datas[i].title);
            }
            // Turning the first row on fires OnChange when it was off, which shows that notice if
            // the notice tab is open.
            if (nocticeItems.Count > 0)
                nocticeItems[0].toggle.isOn = true;
            UpdateNoticeState();
        }
        private void UpdateNoticeState()
        {
            if (noticeHaveNew)
                notice.transform.Find("newIcon").gameObject.SetActive(true);
            else
                notice.transform.Find("newIcon").gameObject.SetActive(false);
            ReflashNewIcon();
        }
        private void CheckNociteNew()
        {
            // Only clears the notice tab marker when no row is new; it never sets it, and leaves
            // noticeHaveNew and the broadcast unchanged.
            bool state = false;
            foreach(var item in nocticeItems)
            {
                if(item.GetNewState())
                {
                    state = true;
                    break;
                }
            }
            if (state == false)
                notice.transform.Find("newIcon").gameObject.SetActive(false);
        }
       public void OnNoticeClick(AnnouncementItem item)
        {
            // The item must be a key of noticeDic, that is, a row from the latest response, or the
            // lookups throw.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(noticeDic[item].title);
            builder.AppendLine(noticeDic[item].content);
            tilte.text = noticeDic[item].title;
           
            // Content is split on <p> and </p> tags, empty pieces are dropped, <br> becomes a
            // newline and the pieces are joined with no separator: "<p>A<br>B</p><p>C</p>" becomes
            // "A\nBC".
            string[] strs = noticeDic[item].content.Split(new string[] { "<p>", "</p>" }, StringSplitOptions.RemoveEmptyEntries);
            var constStr = new StringBuilder();
            foreach (var str in strs)
            {  
                constStr.Append(str.Replace("<br>", "\n"));
            }
            context.text = constStr.ToString();
            // An unread row is added to the read history, loses its marker and the history is
            // saved at once; readUserData is non-null here because rows only exist after
            // OnNoticeSuccess passed its null check.
            if (item.GetNewState())
            {
                readUserData.Add(noticeDic[item]);
                item.SetNewIcon(false);
                LocalStorageManager.GetInstance().SaveUserData("notice_message_read_data", readUserData);
            }
            CheckNociteNew();
        }
        private void OnActivityState(bool arg0)
        {
            // Activity rows are collected on the first change of the tab toggle, in either
            // direction, from menu items that carry an AnnouncementItem; if none do, the list
            // stays empty and the scan repeats on the next change.
            if(activityItems.Count == 0)
            {
                foreach(var item in activityPanel.MenuItems)
                {
                    var com = item.GetComponent<AnnouncementItem>();
                    if(com != null)
                    {
                        com.OnInitialized();
                        com.onChange += OnChange;
                        activityItems.Add(com);
                    }
                }
            }
            // Turning off does nothing here; the notice tab's handler hides the activity panel
            // when it turns on.
            if (arg0)
            {
                activityPanel.Show();
                AnnouncementGo.SetActive(false);
            }   
        }
        private void OnActivityClick(AnnouncementItem item)
        {
            CheckActivityStateNewIcon();
        }
        /// <summary>
        /// Sets the activity tab marker from the rows' own new state, without broadcasting.
        /// </summary>
        private void CheckActivityStateNewIcon()
        {
            bool state = false;
            foreach (var item in activityItems)
            {
                if (item.GetNewState())
                {
                    state = true;
                    break;
                }
            }
            if(state)
            {
                activity.transform.Find("newIcon").gameObject.SetActive(true);
                return;
            }
            activity.transform.Find("newIcon").gameObject.SetActive(false);
        }
        public bool GetNewState()
        {
            // Combines the notice flag from the last response with the activity panel's own new
            // state.
            return noticeHaveNew || activityPanel.GetAtiveNewState();            
        }
        private void ReflashNewIcon()
        {
            // Broadcasts the combined flag under "update_annoument_event" so other UI can show its
            // marker.
            _uiEventCenter.DispatchEvent(new UpdateAnnoucementEvent(GetNewState(), "update_annoument_event"));
        }
    }
}
