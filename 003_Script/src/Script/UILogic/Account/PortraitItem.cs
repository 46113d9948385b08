/*
 * One row of a follow or fans list. SetData stores the FollowPlayerInfo and picks which follow
 * button to show. The buttons send follow or unfollow to FriendModule and swap visibility at once
 * without waiting for a reply. Tapping the icon opens OtherPlayerPanel for that account unless it
 * is the local one.
 */
using Script.Config.ConfigData;
using Script.Module.Resource;
using UnityEngine;
using UnityEngine.UI;
using Script.Manager;
using Script.Manager.Game;
using Script.Module.Account;
using Script.Module.Friend;
using Script.Net;
using Script.Module.Scene;
using UgcCore.EventCore;

namespace Script.UILogic.Account
{
    public class PortraitItem : MonoBehaviour
    {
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
            GameManager.GetInstance().GetModule<FriendModule>().FollowPlayer(data.accId);
            // The buttons switch at once; no success callback is awaited here.
            followBtn.gameObject.SetActive(false);
            unfollowBtn.gameObject.SetActive(true);
        }

        private void OnUnfollowBtn()
        {
            GameManager.GetInstance().GetModule<FriendModule>().UnFollowPlayer(data.accId);
            followBtn.gameObject.SetActive(true);
            unfollowBtn.gameObject.SetActive(false);
        }

        private void OnIconBtn()
        {
            // Clicking one's own entry does nothing.
            if (data.accId != GameManager.GetInstance().GetModule<AccountModule>().GetIndex())
            {
                UIEventDispatcher.GetInstance().GetPanel<OtherPlayerPanel>().Show(data.accId);
            }
        }

        public void SetData(FollowPlayerInfo info, bool fans)
        {
            isFans = fans;
            data = info;
            // In a fans list, hasF == 1 shows unfollow and any other value shows follow; outside a
            // fans list, unfollow always shows and follow stays hidden.
            followBtn.gameObject.SetActive(isFans ? data.hasF != 1 : false);
            unfollowBtn.gameObject.SetActive(isFans ? data.hasF == 1 : true);
            nameText.text = "【" + data.GetNickname() + "】";
            contentText.text = data.desc;
        }
    }
}
