/*
 * Shows another player's account panel. Showing it with an account id starts a 15-second loading
 * indicator and asks FriendModule for that player. The success callback caches the reply, fills
 * the profile and message views, sets the like counters and dresses the DrassingMirror model from
 * the player's equipment. Like clicks go back to FriendModule, and OnLikeSuccess patches the
 * cached reply in place. Starting level play or level editing hides the panel, and a
 * still-registered LevelPlayQuitEvent handler reopens it for the same account afterwards; only
 * OnClose and logout drop that handler.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Script.Config;
using Script.Manager.Config;
using Script.Manager;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Net;
using Script.Module.Account;
using Script.Module.DrassingMirror;
using Script.Module.Friend;
using Script.Module.Resource;
using Script.Net;
using Script.UILogic.Common;
using UgcCore.EventCore;
using UnityEngine.Events;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.Account
{
    public class OtherPlayerPanel : CommonPanel
    {
        public Button closeBtn;
        public Button likeBtn;
        public Button likeBtn2;
        public Button likedBtn;
        public Button likedBtn2;
        public Text likedText;
        public Text likedText2;
        public OtherProfileView profileView;
        public AccountMsgView msgView;

        /// <summary>
        /// Account shown by the panel; Show(long) sets it before OnShow reads it to request data
        /// and show the profile view, and OnLevelPlayQuitEvent reuses it when reopening.
        /// </summary>
        public long otherAccId { get; set; }

        public Toggle profileToggle;
        public Toggle msgToggle;

        public GameObject loading;

        /// <summary>
        /// Both toggles report every value change, so setting profileToggle.isOn in OnShow also
        /// runs OnProfileToggle whenever the value actually changes.
        /// </summary>
        private void Awake()
        {
            profileToggle.onValueChanged.AddListener(OnProfileToggle);
            msgToggle.onValueChanged.AddListener(OnMsgToggle);
        }

        public override int GetLayerIndex()
        {
            return 2;
        }

        protected override void OnInited()
        {
            base.OnInited();
            // All four like buttons share one handler; praise decides which pair is visible, and
            // the request sent is the same either way.
            closeBtn.onClick.AddListener(OnClose);
            likeBtn.onClick.AddListener(OnLikeBtn);
            likeBtn2.onClick.AddListener(OnLikeBtn);
            likedBtn.onClick.AddListener(OnLikeBtn);
            likedBtn2.onClick.AddListener(OnLikeBtn);

            profileView.Init();
            msgView.Init();

            profileView.Hide();
            msgView.Hide();

            // These subscriptions are added here and not removed in OnHide, so a hidden panel
            // still reacts to player replies, like results and level events.
            NetManager.GetInstance().NetworkSendErrorEvent += OnNetworkErrorEvent;

            GameManager.GetInstance().GetModule<FriendModule>().OtherPlayerSuccess += OnUpdatePlayerSuccess;
            GameManager.GetInstance().GetModule<FriendModule>().OtherPlayerFailed += OnGetPlayerFailed;
            GameManager.GetInstance().GetModule<FriendModule>().OnLikeSuccess += OnLikeSuccess;
            GameManager.GetInstance().GetModule<FriendModule>().OnLikeError += OnLikeError;
            LevelManager.GetInstance().LevelPlayInitedEvent += OnLevelPlayInitedEvent;
            LevelManager.GetInstance().LevelEditInitedEvent += OnLevelEdit;
        }

        protected override void OnKeyClose()
        {
            OnClose();
        }

        private void OnLevelEdit()
        {
            Hide();
        }

        private void OnLevelPlayInitedEvent()
        {
            Hide();
        }

        private void OnLikeError(int obj)
        {
        }

        /// <summary>
        /// Last GetOtherPlayer reply, null until the first one arrives; like handling uses it to
        /// skip clicks before data exists and to ignore replies for other accounts.
        /// </summary>
        private GetOtherPlayerCallbackMessage player;

        private void OnLikeSuccess(LikePlayerCallbackMessage obj)
        {
            if (player == null)
            {
                return;
            }

            // Like results for any account other than the cached one are ignored, so a late reply
            // for a previously viewed player changes nothing.
            if (obj.accId == player.accId)
            {
                player.praise = obj.praise;
                player.num = obj.num;
                player.fashion = obj.fashion;
                player.pass = obj.pass;
                likedText.text = player.num.ToString();
                likedText2.text = player.num.ToString();
                // praise == 1 shows the liked pair and hides the like pair; any other value does
                // the reverse, e.g. praise 0 leaves only likeBtn and likeBtn2 visible.
                likedBtn.gameObject.SetActive(player.praise == 1);
                likedBtn2.gameObject.SetActive(player.praise == 1);
                likeBtn.gameObject.SetActive(player.praise != 1);
                likeBtn2.gameObject.SetActive(player.praise != 1);
            }
        }

        private void OnNetworkErrorEvent()
        {
            // Unity's null check on the GameObject guards against the indicator having been
            // destroyed.
            if (loading)
            {
                loading.gameObject.SetActive(false);
            }
        }

        private void OnLogoutEvent()
        {
            // Dropping the quit handler stops the panel from reopening after a logout.
            LevelManager.GetInstance().LevelPlayQuitEvent -= OnLevelPlayQuitEvent;
            Hide();
        }

        public void Show(long otherAccId)
        {
            this.otherAccId = otherAccId;
            Show();
        }

        protected override void OnShow()
        {
            base.OnShow();
            // Moving to the last sibling draws the panel above its siblings.
            transform.SetAsLastSibling();
            loading.gameObject.SetActive(true);
            // Cancelling first restarts the 15-second timeout on each show, so an earlier timer
            // can't hide the indicator during a newer request.
            CancelInvoke("HideLoading");
            Invoke("HideLoading", 15);
            GameManager.GetInstance().GetModule<FriendModule>().GetOtherPlayer(otherAccId);
            _gameManager.GetModule<AccountModule>().LogoutEvent += OnLogoutEvent;

            profileToggle.isOn = true;
            profileView.Show(otherAccId);

            // Removing before adding keeps a single subscription even after repeated shows.
            LevelManager.GetInstance().LevelPlayQuitEvent -= OnLevelPlayQuitEvent;
            LevelManager.GetInstance().LevelPlayQuitEvent += OnLevelPlayQuitEvent;
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself and reopens the panel for the stored
        /// otherAccId, which issues a fresh request.
        /// </summary>
        private void OnLevelPlayQuitEvent()
        {
            LevelManager.GetInstance().LevelPlayQuitEvent -= OnLevelPlayQuitEvent;
            Show();
        }

        private void HideLoading()
        {
            loading.gameObject.SetActive(false);
        }

        protected override void OnHide()
        {
            base.OnHide();
            _gameManager.GetModule<AccountModule>().LogoutEvent -= OnLogoutEvent;
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Resets the mirror model to "Idle" whenever the panel object is disabled, replacing the
        /// outfit set by OpenMirror.
        /// </summary>
        private void OnDisable()
        {
            _gameManager.GetModule<DrassingMirror>().ResetClothes("Idle");
        }

        private void OnProfileToggle(bool isOn)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            if (isOn)
            {
                profileView.Show(otherAccId);
            }
            else
            {
                profileView.Hide();
            }
        }

        private void OnMsgToggle(bool isOn)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            if (isOn)
            {
                // Shows the message view only when it is inactive, so reselecting an already
                // visible tab does not reload it.
                if (!msgView.gameObject.activeSelf)
                {
                    msgView.Show(otherAccId);
                }
            }
            else
            {
                msgView.Hide();
            }
        }

        private void OnLikeBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            if (player != null)
            {
                _gameManager.GetModule<FriendModule>().LikePlayer(player.accId);
            }
        }

        public void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLOSEWINDOW);
            // Closing explicitly removes the quit handler, so ending level play later won't reopen
            // the panel.
            LevelManager.GetInstance().LevelPlayQuitEvent -= OnLevelPlayQuitEvent;
            Hide();
        }

        private void OnUpdatePlayerSuccess(GetOtherPlayerCallbackMessage obj)
        {
            // Cached for later like replies and like clicks.
            player = obj;
            loading.gameObject.SetActive(false);
            profileView.UpdatePlayer(obj);
            msgView.UpdatePlayer(obj.accId);
            likedText.text = player.num.ToString();
            likedText2.text = player.num.ToString();
            likedBtn.gameObject.SetActive(player.praise == 1);
            likedBtn2.gameObject.SetActive(player.praise == 1);
            likeBtn.gameObject.SetActive(player.praise != 1);
            likeBtn2.gameObject.SetActive(player.praise != 1);
            OtherRoleData roleData = obj.roles;
            int roleImg = roleData.GetRoleImg();
            int[] equips = roleData.GetRoleEquip();
            // Five default item ids worn when nothing covers their slot; the last digit of each id
            // is its slot category.
            int[] nudeModeClothes = new int[]
            {
                520003,
                520006,
                520001,
                520004,
                520002
            };
            // currentClothes starts as the same array, but PutOnClothesByItemId always assigns a
            // new array, so nudeModeClothes stays unchanged for later comparisons.
            int[] currentClothes = nudeModeClothes;
            foreach (var equipId in equips)
            {
                PutOnClothesByItemId(equipId, ref currentClothes, nudeModeClothes);
            }

            _gameManager.GetModule<DrassingMirror>().OpenMirror(roleImg, currentClothes, "Idle");
        }

        /// <summary>
        /// Appends cId, then strips every default id whose last digit matches cId's. Example: cId
        /// 610004 has category 4, so 520004 is removed and the others stay. Only default ids are
        /// removed, so every equipped id remains. If cId is itself a default id such as 520004,
        /// Remove drops the first occurrence, which is the original default, and the appended copy
        /// stays.
        /// </summary>
        private void PutOnClothesByItemId(int cId, ref int[] currentClothes, int[] nudeModeClothes)
        {
            List<int> equipCIds = new List<int>(currentClothes);
            equipCIds.Add(cId);
            currentClothes = equipCIds.ToArray();

            int clothesCategory = cId % 10;
            foreach (var defaultClothesId in nudeModeClothes)
            {
                int defaultClothesCategory = defaultClothesId % 10;
                if (clothesCategory == defaultClothesCategory)
                {
                    List<int> clothesList = new List<int>(currentClothes);
                    clothesList.Remove(defaultClothesId);
                    currentClothes = clothesList.ToArray();
                }
            }
        }

        /// <summary>
        /// Failure only clears the indicator; the cached player and the views keep their previous
        /// content.
        /// </summary>
        private void OnGetPlayerFailed(int code, string error)
        {
            loading.gameObject.SetActive(false);
        }
    }
}
