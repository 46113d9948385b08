/*
 * Drives one row of the follow or fans list. SetData stores the player info and sets the initial
 * buttons, name, description and portrait. The follow and unfollow buttons call FriendModule and
 * swap their own visibility at once, without waiting for a reply. SetFollow lets the owning list
 * resync the buttons later, and tapping the portrait opens another player's panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UgcCore;
using UgcCore.EventCore;
using Script.Manager.Game;
using Script.Module.Account;
using Script.Net;
using I2.Loc;
using Script.Manager.GameAudio;
using Script.Config.ConfigData;
using Script.Module.Friend;
using Script.Manager.Config;
using Script.Module.Resource;

namespace Script.UILogic.Account {
	public class FollowItem : MonoBehaviour {
		
		public Image icon;
		public Button iconBtn;
		public Text nameText;
		public Text contentText;
		public Button followBtn;
		public Button unfollowBtn;
		public FollowPlayerInfo data;
		private bool isFans;

		private void Awake()
		{
			iconBtn.onClick.AddListener(OnIconBtn);
			followBtn.onClick.AddListener(OnFollowBtn);
			unfollowBtn.onClick.AddListener(OnUnfollowBtn);
		}

		private void OnFollowBtn()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			GameManager.GetInstance().GetModule<FriendModule>().FollowPlayer(data.accId);
			followBtn.gameObject.SetActive(false);
			unfollowBtn.gameObject.SetActive(true);
		}

		private void OnUnfollowBtn()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			GameManager.GetInstance().GetModule<FriendModule>().UnFollowPlayer(data.accId);
			followBtn.gameObject.SetActive(true);
			unfollowBtn.gameObject.SetActive(false);
		}

		public void SetFollow(bool follow) {
			followBtn.gameObject.SetActive(!follow);
			unfollowBtn.gameObject.SetActive(follow);
		}
		
		private void OnIconBtn()
		{
			AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
			// The player's own row opens nothing; ownership is judged by comparing accId with
			// AccountModule.GetIndex().
			if (data.accId != GameManager.GetInstance().GetModule<AccountModule>().GetIndex())
			{
				UIEventDispatcher.GetInstance().GetPanel<OtherPlayerPanel>().Show(data.accId);
			}
		}
		
		
		
		public void SetData(FollowPlayerInfo info, bool fans) {
			isFans = fans;
			data = info;
			// In the fans list, a hasF of 1 shows unfollow and any other value shows follow. In
			// the follow list, follow is hidden and unfollow is shown whatever hasF holds.
			followBtn.gameObject.SetActive(isFans?data.hasF != 1:false);
			unfollowBtn.gameObject.SetActive(isFans?data.hasF == 1:true);
			nameText.text = "【" + data.GetNickname() + "】";
			contentText.text = data.desc;
			// The icon id is looked up in the portrait_data config, and the sprite is built at the
			// icon's current rect size.
			var portraitData = DataConfigManager.GetInstance().GetConfigData<PortraitConfigData>("portrait_data").GetPortrait(info.icon);
			icon.sprite = ResourceModule.CreateUISprite(GameConfigData.GetPortraitPath(portraitData.IconPath), icon.rectTransform.rect);
		}

	}
}
