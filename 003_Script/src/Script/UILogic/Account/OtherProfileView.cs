/*
 * Profile tab inside the other-player panel. Show(accId) displays the view, loads that account's
 * level list and requests its producer level; the reply fills the world rank and the maker info
 * panel. The player data arrives through UpdatePlayer, which the panel calls with the
 * friend-module reply. The view keeps that object, changes it when a follow or unfollow succeeds,
 * and redraws from it. Follow and producer-level handlers are removed on hide; each is removed
 * before being added, so repeated shows keep one handler.
 */
using Script.Manager.Config;
using Script.Manager;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using Script.Module.Account;
using Script.Module.Friend;
using Script.Module.Resource;
using Script.Net;
using Script.UILogic.Common;
using Script.Manager.Net;
using Script.UILogic.RemoteLevel;
using UnityEngine;
using UnityEngine.UI;
using Script.Config.ConfigData;
using I2.Loc;
using Script.UILogic.Component;
using UgcCore.EventCore;
using ConfigData = Script.Config.ConfigData;

namespace Script.UILogic.Account
{
    public class OtherProfileView : BaseView
    {
        public Button copyIdBtn;
        public Text idText;

        public Text nameText;
        public Text nameText2;
        public Image icon;
        public Slider expSlider;
        public Text signText;
        public Text levelLabel;
        public Text lvText;

        public Button followBtn;
        public Button unfollowBtn;
        public Text flollwText;
        public Text funsText;

        public Script.UILogic.RemoteLevel.OtherPlayerList levelView;

        public ScrollRect scrollRect;

        public Button makerBtn;
        public Text makerLevel;
        public Text WorldRankText;
        public Text WorldRankNum;
        public Image makerIcon;
        public Image signedImg;
        public OtherMakerInfoView makerInfoView;

        private void Awake()
        {
            // copyIdBtn may be unassigned, so it is wired only when present.
            if (copyIdBtn)
            {
                copyIdBtn.onClick.AddListener(OnCopyIdBtn);
            }

            followBtn.onClick.AddListener(OnFollowBtn);
            unfollowBtn.onClick.AddListener(OnUnFollowBtn);
            // Both follow buttons start hidden until UpdatePlayer decides which one applies.
            followBtn.gameObject.SetActive(false);
            unfollowBtn.gameObject.SetActive(false);

            scrollRect.onValueChanged.AddListener(OnScrollValueChange);

            makerBtn.onClick.AddListener(OnMakerBtn);
            makerInfoView.Hide();
            WorldRankText.text = LocalizationManager.GetTranslation("producer_rank");
            // Placeholder rank until OnProducerLevelSuccess writes the real value.
            WorldRankNum.text = " - ";
        }

        private void OnMakerBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            // Passes the account id held by the level list and the producer reply cached last,
            // which is null before the first one arrives.
            makerInfoView.Show(levelView.AccId, makerMsg);

        }

        private void OnScrollValueChange(Vector2 pos)
        {
            // The id row shows while the content's anchored y is under 400; beyond that the
            // compact nameText2 replaces it. Example: y 120 shows the id row, while y 450 hides it
            // and shows nameText2.
            bool isHidden = scrollRect.content.anchoredPosition.y < 400;
            idText.transform.parent.gameObject.SetActive(isHidden);
            nameText2.gameObject.SetActive(!isHidden);
        }

        private void AddListener()
        {
            // Removing before adding keeps exactly one handler across repeated OnShow calls.
            FriendModule module = GameManager.GetInstance().GetModule<FriendModule>();
            module.OnFollowSuccess -= OnFollowPlayerSuccess;
            module.OnFollowSuccess += OnFollowPlayerSuccess;
        }

        private void RemoveListener()
        {
            FriendModule module = GameManager.GetInstance().GetModule<FriendModule>();
            module.OnFollowSuccess -= OnFollowPlayerSuccess;
        }

        private void OnFollowPlayerSuccess(long accId, bool isFollow)
        {
            if (player == null)
            {
                return;
            }

            if (accId == player.accId)
            {
                // has mirrors the follow state (1 means following), and fans moves by one, clamped
                // at zero: fans 0 with an unfollow gives -1, which is stored as 0.
                player.has = isFollow ? 1 : 0;
                player.fans = isFollow? (player.fans + 1) : (player.fans - 1);
                player.fans = Mathf.Max(0, player.fans);
                UpdatePlayer(player);
                // After the redraw the buttons are set from isFollow directly: unfollow shows
                // after a follow, follow after an unfollow.
                if (isFollow)
                {
                    followBtn.gameObject.SetActive(false);
                    unfollowBtn.gameObject.SetActive(true);
                }
                else
                {
                    followBtn.gameObject.SetActive(true);
                    unfollowBtn.gameObject.SetActive(false);
                }
            }
        }

        private void OnShareBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            Debug.Log("OnShareBtn");
        }

        private void OnFollowBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            if (player != null)
            {
                GameManager.GetInstance().GetModule<FriendModule>().FollowPlayer(player.accId);
            }
        }

        private void OnUnFollowBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            if (player != null)
            {
                GameManager.GetInstance().GetModule<FriendModule>().UnFollowPlayer(player.accId);
            }
        }

        protected override void OnShow()
        {
            AddListener();
            makerInfoView.Hide();
            // Redraws from the cached player, which still holds the previous account's data until
            // the panel passes in the new reply.
            UpdatePlayer(player);
        }

        protected override void OnHide()
        {
            base.OnHide();
            makerInfoView.Hide();
            RemoveListener();
            GameManager.GetInstance().GetModule<AccountModule>().OnProducerLevelSuccess -= OnProducerLevelSuccess;
        }

        public void Show(long accId)
        {
            // Show() runs first so OnShow's listener setup and redraw happen before the level list
            // and the producer request start.
            Show();
            levelView.Show(accId);
            // This handler is removed in OnHide; removing before adding avoids a duplicate when
            // Show is called while already subscribed.
            GameManager.GetInstance().GetModule<AccountModule>().OnProducerLevelSuccess -= OnProducerLevelSuccess;
            GameManager.GetInstance().GetModule<AccountModule>().OnProducerLevelSuccess += OnProducerLevelSuccess;
            ProducerLevelMessage message = new ProducerLevelMessage {accId = accId};
            NetManager.GetInstance().SendCmdRequest(message);
        }

        private ProducerLevelDataCallbackMessage makerMsg;

        private void OnProducerLevelSuccess(ProducerLevelDataCallbackMessage message)
        {
            // Replies that arrive while the view is inactive are dropped, and makerMsg keeps its
            // old value.
            if (!this.gameObject.activeSelf)
            {
                return;
            }
                
            makerMsg = message;
            WorldRankNum.text = makerMsg.rank.ToString();
            makerInfoView.ProcessMessage(makerMsg);
        }

        private GetOtherPlayerCallbackMessage player;

        public void UpdatePlayer(GetOtherPlayerCallbackMessage player)
        {
            this.player = player;

            // With a null player the field becomes null, but every label keeps its previous text.
            if (player != null)
            {
                idText.text = player.accId.ToString();
                // Uses the account id as the name when roles is null or the nickname is empty.
                nameText.text = player.roles == null || string.IsNullOrEmpty(player.roles.nickName)
                    ? player.accId.ToString()
                    : player.roles.nickName;
                nameText2.text = nameText.text;
                // Built-in suffix, used only when the localisation key is missing; the label reads
                // the name followed by the suffix.
                string levelLabelText = "的关卡";
                if (I2.Loc.LocalizationManager.TryGetTranslation("account_other_stage_label", out string labelText))
                {
                    levelLabelText = labelText;
                }

                levelLabel.text = nameText.text + levelLabelText;

                if (player.roles != null)
                {
                    signText.text = player.roles.desc;
                    lvText.text = player.roles.level.ToString();
                    // sprite.name also serves as a cache key holding the portrait id, so the
                    // sprite is rebuilt only when no sprite exists or the icon id changes.
                    if (icon.sprite == null || icon.sprite.name != player.roles.icon)
                    {
                        PortraitData data = DataConfigManager.GetInstance()
                            .GetConfigData<PortraitConfigData>("portrait_data").GetPortrait(player.roles.icon);
                        icon.sprite = ResourceModule.CreateUISprite(GameConfigData.GetPortraitPath(data.IconPath), icon.rectTransform.rect);
                        icon.sprite.name = player.roles.icon;
                    }

                    makerLevel.text = "lv " + player.roles.devLevel;
                    // Contractors get the head icon for level -1 and the signed badge; others get
                    // the icon for their devLevel without the badge.
                    if (player.roles.isContractor == 1)
                    {
                        ResourceModule.SetProducerHeadIconByLevel(-1, ref makerIcon);
                        signedImg.gameObject.SetActive(true);
                    }
                    else
                    {
                        ResourceModule.SetProducerHeadIconByLevel(player.roles.devLevel, ref makerIcon);
                        signedImg.gameObject.SetActive(false);
                    }
                }

                // The counts are written even when roles is null, because they come from the reply
                // itself.
                flollwText.text = player.favorites.ToString();
                funsText.text = player.fans.ToString();

                AccountModule module = GameManager.GetInstance().GetModule<AccountModule>();
                // Neither button shows when the account equals the id from AccountModule.GetIndex;
                // otherwise has == 1 selects unfollow and any other value selects follow.
                followBtn.gameObject.SetActive(player.accId != module.GetIndex() && player.has != 1);
                unfollowBtn.gameObject.SetActive(player.accId != module.GetIndex() && player.has == 1);
            }
        }

        private void OnLikeBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            Alert.ShowWithKey("account_like_all", AlertShowType.Return, new[] {"LEVEL", "200", "DECORATE", "100"});
        }

        private void OnCopyIdBtn()
        {
            AudioManager.GetInstance().PlayUIAudioEffect(ConfigData.UIAudioEvent.CLICK);
            Debug.Log("OnCopyIdBtn");
        }
    }
}
