/*
 * Runs the account window. Toggles act as tabs that show or hide the profile, account, message and
 * follow views, and the window also displays the player's like count. Opening it selects the
 * profile tab, opens the DrassingMirror module's mirror, draws the cached like data and asks
 * AccountModule for fresh numbers, which come back through GetLikeSuccessEvent. Hiding it closes
 * the mirror and unloads unused resources. Logout, level play or level editing hide the window,
 * and closing it returns to StartGamePanel.
 */
using Script.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Module.Account;
using Script.Module.DrassingMirror;
using Script.Net;
using Script.UI;
using Script.UILogic.Account;
using Script.UILogic.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Script.UILogic.Account
{
    public class AccountPanel : CommonPanel
    {
        public Button closeBtn;
        public Button likeBtn;
        public ProfileView profileView;
        public AccountView accountView;
        public AccountMsgView msgView;
        public FollowView followView;
        public Toggle profileToggle;
        public Toggle accountToggle;
        public Toggle msgToggle;
        public Toggle followToggle;
        public Toggle achieveToggle;
        public Text likeNumText;
        public GameObject likeTips;
        public UText likeTipsText;
        private GetLikeCallbackMessage likeData;
        /// <summary>
        /// Subscriptions made here last for the panel's lifetime, including Hide on logout. All
        /// four views are initialised and then hidden, so only the tab chosen in OnShow appears.
        /// </summary>
        protected override void OnInited()
        {
            base.OnInited();
            profileToggle.onValueChanged.AddListener(OnProfileToggle);
            accountToggle.onValueChanged.AddListener(OnAccountToggle);
            msgToggle.onValueChanged.AddListener(OnMsgToggle);
            followToggle.onValueChanged.AddListener(OnFollowToggle);
            achieveToggle.onValueChanged.AddListener(OnAchieveToggle);
            closeBtn.onClick.AddListener(OnClose);
            likeBtn.onClick.AddListener(OnLikeBtn);
            profileView.Init();
            accountView.Init();
            msgView.Init();
            followView.Init();
            profileView.Hide();
            accountView.Hide();
            msgView.Hide();
            followView.Hide();
            _gameManager.GetModule<AccountModule>().GetLikeSuccessEvent+=AccountPanel_GetLikeSuccessEvent;
            LevelManager.GetInstance().LevelPlayInitedEvent+=OnLevelPlayInitedEvent;
            LevelManager.GetInstance().LevelEditInitedEvent += OnLevelEdit;
            _gameManager.GetModule<AccountModule>().LogoutEvent += Hide;
        }

        private void OnLevelEdit()
        {
            Hide();
        }

        private void OnLevelPlayInitedEvent()
        {
            Hide();
        }
        private void AccountPanel_GetLikeSuccessEvent(GetLikeCallbackMessage obj)
        {
            likeData = obj;
            UpdateLike();
        }
        /// <summary>
        /// Without like data yet, the labels show zeros. Counts above 99999 are capped in the
        /// label: 123456 shows "99999+", while 99999 shows as it is. The tip fills the
        /// account_like_all term with the pass and fashion counts under the LEVEL and DECORATE
        /// parameter names.
        /// </summary>
        private void UpdateLike()
        {
            if (likeData != null)
            {
                likeNumText.text = likeData.num > 99999 ? "99999+" : likeData.num.ToString();
                likeTipsText.SetTerm("account_like_all", new string[] { "LEVEL", likeData.pass.ToString() , "DECORATE",likeData.fashion.ToString() });
            }
            else
            {
                likeNumText.text = "0";
                likeTipsText.SetTerm("account_like_all", new string[] { "LEVEL", "0", "DECORATE", "0" });
            }
        }
        private void OnLogoutEvent()
        {
            Hide();
        }
        protected override void OnShow()
        {
            base.OnShow();
            // Paired with the removal in OnHide, so OnLogoutEvent is attached only while the panel
            // is shown.
            _gameManager.GetModule<AccountModule>().LogoutEvent += OnLogoutEvent;
            profileToggle.isOn = true;
            profileView.Show();
            _gameManager.GetModule<DrassingMirror>().OpenMirror();
            likeTips.SetActive(false);
            // Cached like data is drawn at once. GetLike then requests fresh numbers, which arrive
            // through AccountPanel_GetLikeSuccessEvent and redraw the labels.
            UpdateLike();
            _gameManager.GetModule<AccountModule>().GetLike();
            // Moving the panel to the last sibling draws it above its siblings in the UI
            // hierarchy.
            transform.SetAsLastSibling();
        }

        protected override void OnHide()
        {
            base.OnHide();
            _gameManager.GetModule<AccountModule>().LogoutEvent -= OnLogoutEvent;
            _gameManager.GetModule<DrassingMirror>().CloseMirror();
            // Frees assets that are no longer referenced once the window and the mirror are
            // closed.
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// Each tab handler plays a click and, when switched on, shows its view only if the view is
        /// inactive; when switched off, it hides the view.
        /// </summary>
        private void OnProfileToggle(bool isOn)
        {
            if (isOn)
            {
                AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);

                if (!profileView.gameObject.activeSelf)
                {
                    profileView.Show();
                }

            }
            else
            {
                profileView.Hide();
            }
        }

        private void OnAccountToggle(bool isOn)
        {
            if (isOn)
            {
                AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);

                if (!accountView.gameObject.activeSelf)
                {
                    accountView.Show();
                }
            }
            else
            {
                accountView.Hide();
            }
        }

        private void OnMsgToggle(bool isOn)
        {
            if (isOn)
            {
                AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);

                if (!msgView.gameObject.activeSelf)
                {
                    // The message tab opens the player's own board, using the account index from
                    // AccountModule.
                    msgView.Show(GameManager.GetInstance().GetModule<AccountModule>().GetIndex());
                }
            }
            else
            {
                msgView.Hide();
            }
        }

        private void OnFollowToggle(bool isOn)
        {
            if (isOn)
            {
                AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);

                if (!followView.gameObject.activeSelf)
                {
                    followView.Show();
                }
            }
            else
            {
                followView.Hide();
            }
        }

        /// <summary>
        /// The achievement tab only plays a click sound and shows no view.
        /// </summary>
        private void OnAchieveToggle(bool isOn)
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);
        }

        /// <summary>
        /// Reveals the like breakdown and redraws it from the latest cached data.
        /// </summary>
        private void OnLikeBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLICK);

            likeTips.SetActive(true);
            UpdateLike();
        }

        protected override void OnKeyClose()
        {
            OnClose();
        }

        /// <summary>
        /// Closing by button or by key hides the panel and returns to StartGamePanel.
        /// </summary>
        private void OnClose()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(UIAudioEvent.CLOSEWINDOW);

            Hide();

            _panelController.ShowPanel<StartGamePanel>();
        }
    }
}
