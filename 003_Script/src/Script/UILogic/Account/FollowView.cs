/*
 * Shows two tabbed lists, followed players and fans, switched by two toggles. OnShow subscribes to
 * FriendModule's list and follow events, and OnHide removes those subscriptions. A list is
 * requested when its tab becomes visible, and each reply rebuilds the rows from the module's
 * cached followMessage or fansMessage. Rows are cloned from an inactive template and named by
 * accId, so OnFollowPlayerEvent can find a fans row and sync its buttons.
 */
using Script.Manager.Config;
using Script.Config.ConfigData;
using UnityEngine;
using UnityEngine.UI;
using UgcCore;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Module.Account;
using Script.Net;
using Script.Manager.Net;
using I2.Loc;
using Script.Module.Friend;
using Script.Module.Resource;

namespace Script.UILogic.Account{
	public class FollowView : BaseView
	{
		public Toggle followToggle;
		public Toggle funsToggle;
		public GameObject followScroll;
		public Transform followRoot;
		public GameObject followItem;
		public GameObject funsScroll;
		public Transform funsRoot;
		public GameObject funsItem;
		public Text fansNum;
		/// <summary>
		/// The page indexes are never changed in this class, so every request asks for page 0 with
		/// a page size of 100.
		/// </summary>
		int pageNo;
		int pageFunsNo;
		int pageSize = 100;
		int pageFunsSize = 100;
		private void Awake()
		{
			followToggle.onValueChanged.AddListener(OnFollowToggle);
			funsToggle.onValueChanged.AddListener(OnFunsToggle);
			// The templates are hidden so that only their clones appear in the lists.
			followItem.SetActive(false);
			funsItem.SetActive(false);
		}
		private void AddListener() {
			FriendModule friendModule = GameManager.GetInstance().GetModule<FriendModule>();
			friendModule.OnRecvFollow += OnRecvFollowList;
			friendModule.OnRecvFans += OnRecvFunsList;
			friendModule.OnFollowSuccess += OnFollowPlayerEvent;
		}

		private void RemoveListener() {
			FriendModule friendModule = GameManager.GetInstance().GetModule<FriendModule>();
			friendModule.OnRecvFollow -= OnRecvFollowList;
			friendModule.OnRecvFans -= OnRecvFunsList;
			friendModule.OnFollowSuccess -= OnFollowPlayerEvent;
		}
		protected override void OnInited()
		{
			base.OnInited();
			followScroll.SetActive(true);
			funsScroll.SetActive(false);
		}

		protected override void OnShow()
		{
			base.OnShow();
			AddListener();
			var info = GameManager.GetInstance().GetModule<AccountModule>().CurrentAccount;
			// The list is fetched here only if the follow tab is already on. The lines below then
			// force follow on and fans off at every opening.
			if (followToggle.isOn)
            {
				GameManager.GetInstance().GetModule<FriendModule>().GetFollowList(pageNo, pageSize);	
            }
			followToggle.enabled = false;
			followToggle.isOn = true;
			followToggle.enabled = true;
			
			funsToggle.enabled = false;
			funsToggle.isOn = false;
			funsToggle.enabled = true;
			
			followScroll.SetActive(followToggle.isOn);
			funsScroll.SetActive(funsToggle.isOn);
		}
		protected override void OnHide()
		{
			base.OnHide();
			RemoveListener();
		}

		void OnFollowToggle(bool isOn)
		{
			if (isOn)
				AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			
			// The list is fetched only when the tab goes from hidden to shown. This check must
			// come before SetActive so that it sees the old state.
			if (isOn && !followScroll.activeSelf)
                {
				GameManager.GetInstance().GetModule<FriendModule>().GetFollowList(pageNo, pageSize);
            }
            followScroll.SetActive(isOn);
		}
		void OnFunsToggle(bool isOn)
		{
			if (isOn)
				AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);

			if (isOn && !funsScroll.activeSelf)
                {
                    GameManager.GetInstance().GetModule<FriendModule>().GetFansList(pageFunsNo, pageFunsSize);
                }
				funsScroll.SetActive(isOn);
		}

		public void Clean(Transform root, GameObject itemGo)
        {
			// Every child is destroyed except the template and the parent of the fans-count label.
			// Destroy is deferred to the end of the frame, so the loop still visits every child.
			foreach (Transform child in root)
            {
				if (child.gameObject != itemGo)
                {
					if (child != fansNum.transform.parent)
                    {
						Destroy(child.gameObject);
					}
              }
			}
        }

		void OnRecvFollowList(FollowCallbackMessage obj) {
			InitFollow();
		}
		void OnRecvFunsList(FollowCallbackMessage obj)
        {
			InitFuns();
		}

		void InitFollow() {
			Clean(followRoot, followItem);
			var followModule =   GameManager.GetInstance().GetModule<FriendModule>() ;
				
			// The callback's message is ignored and rows come from the module's cached copy. A
			// null message or a null datas list leaves the list empty.
			var message = followModule.followMessage;
			if (message != null &&  message.datas != null)
			{
				foreach (var v in message.datas)
				{
					GameObject go = Object.Instantiate(followItem, followRoot, false);
					go.SetActive(true);
					go.name = v.accId.ToString();
					go.GetComponent<FollowItem>().SetData(v,false);
				}
			}
			
		}
		
		void InitFuns() {
			Clean(funsRoot, funsItem);
			var followModule =   GameManager.GetInstance().GetModule<FriendModule>() ;
			
			var message = followModule.fansMessage;
			// A built-in format is used when the translation is empty. The count shown is the
			// server's totalNum, or 0 when there is no message, not the number of rows built.
			var numFormat = LocalizationManager.GetTranslation("account_follow_fans_num");
			numFormat = string.IsNullOrEmpty(numFormat) ? "共{0}个粉丝":numFormat;
			if (message != null)
			{
				if (message.datas != null)
                {
					foreach (var v in message.datas)
                    {
						GameObject go = Object.Instantiate(funsItem, funsRoot, false);
						go.SetActive(true);
						go.name = v.accId.ToString();
						go.GetComponent<FollowItem>().SetData(v, true);
                    }
                }
				fansNum.text = string.Format(numFormat, message.totalNum);

			}
            else
            {
				fansNum.text = string.Format(numFormat, 0);
			}
		}


		void OnFollowPlayerEvent(long accId, bool isFollow)
        {
			// Only the fans list is searched, by row name. A player with no row there is ignored.
			var transform = funsRoot.Find(accId.ToString());
			if (transform != null)
            {
				transform.GetComponent<FollowItem>().SetFollow(isFollow);
			}
        }
	   }
}
