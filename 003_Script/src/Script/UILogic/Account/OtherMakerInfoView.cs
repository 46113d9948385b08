/*
 * Displays another creator's statistics from a ProducerLevelDataCallbackMessage. Start fills the
 * caption texts from localization keys. Show(accId, msg) stores both arguments, activates the view
 * through BaseView.Show and then copies the message's counters into the number texts.
 */
using Script.Manager.Game;
using Script.Module.Account;
using Script.Net;
using UnityEngine;
using UnityEngine.UI;
using UgcCore;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using I2.Loc;

namespace Script.UILogic.Account
{
    public class OtherMakerInfoView : BaseView
    {
        public Text WorldRankNum;
        public Text TotalPlayNum;
        public Text PlayerTotalLikeNum;
        public Text LevelTotalLikeNum;
        public Text TotalFollowNum;
        public Text WorldRankText;
        public Text TotalPlayText;
        public Text TotalPlayerLike;
        public Text TotalLevelLike;
        public Text TotalFollowed;
        private long accId;

        private ProducerLevelDataCallbackMessage msg;
        /// <summary>
        /// Start runs once, before the first frame after the view is first activated. So on the
        /// first Show, the numbers are set before the captions.
        /// </summary>
        void Start()
        {
            WorldRankText.text = LocalizationManager.GetTranslation("producer_rank");
            TotalPlayText.text = LocalizationManager.GetTranslation("producer_total_played");
            TotalPlayerLike.text = LocalizationManager.GetTranslation("producer_total_playerliked");
            TotalLevelLike.text = LocalizationManager.GetTranslation("producer_total_leveliked");
            TotalFollowed.text = LocalizationManager.GetTranslation("producer_total_followed");
        }

        /// <summary>
        /// Use this overload rather than the parameterless Show, which only activates the view and
        /// leaves the numbers unchanged.
        /// </summary>
        public void Show(long accId, ProducerLevelDataCallbackMessage msg)
        {
            this.accId = accId;
            this.msg = msg;
            Show();
            ProcessMessage(msg);
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }


        

        public void ProcessMessage(ProducerLevelDataCallbackMessage message)
        {
            // A null message returns early and leaves the previous numbers on screen.
            if (message == null)
                return;
            // The mapping is rank to world rank, playedNum to total plays, votingNum to player
            // likes, levelVotingNum to level likes, and favoritesNum to followers.
            WorldRankNum.text =message.rank.ToString();
            TotalPlayNum.text = message.playedNum.ToString();
            PlayerTotalLikeNum.text = message.votingNum.ToString();
            LevelTotalLikeNum.text = message.levelVotingNum.ToString();
            TotalFollowNum.text = message.favoritesNum.ToString();
        }
        private void AddListener()
        {
        }

        private void RemoveListener()
        {
        }
        protected override void OnShow()
        {
            AddListener();
        }

        protected override void OnHide()
        {
            base.OnHide();
            RemoveListener();
        }
    }
}
