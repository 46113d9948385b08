/*
 * Passes a free-mode level only when the player reaches the end point. Start subscribes to the
 * trigger, and the handler reports a LevelPassInfo to LevelManager.PassLevel and then
 * unsubscribes. The info always asks for the completion panel. It takes the level type, author,
 * attempt count and time from the play trick and the reward counts from RewardModule.
 */
using Script.Manager.Game;
using Script.Manager.Level.LevelPlayTrick;
using Script.Module.GameReward;
using UgcCore.ObjectCore.Logic;
using UnityEngine;

namespace Script.Manager.Level.LevelResult
{
    public class LevelFreeModeChecker : LevelPassCheckerBase
    {
        public LevelFreeModeChecker(LevelPlayNormalTrick playTrick) : base(playTrick)
        {
        }

        public override void Start()
        {
            PlayerController.instance.onEndPointTriggered += SendLevelPass;
        }

        private void SendLevelPass()
        {
            // Because the handler removes itself, a second trigger in the same run does nothing
            // until Start subscribes again. Stop removes the same subscription if the level ends
            // without a pass.
            LevelManager.GetInstance().PassLevel(OnLevelPass());
            PlayerController.instance.onEndPointTriggered -= SendLevelPass;
        }

        private LevelPassInfo OnLevelPass()
        {
            LevelPassInfo info = new LevelPassInfo()
            {
                ProcessCompletePanel = true,
                PlayLevelType = _levelTrick.GetPlayLevelType(),
                Author = _levelTrick.GetAuthor(),
                AttemptCount = _levelTrick.GetPlayTime(),
                UseTime = _levelTrick.GetUseTime(),
                GotSpecialRewardCount = GameManager.GetInstance().GetModule<RewardModule>().GetSpecialRewardCount(),
                GetTotalRewardCount = GameManager.GetInstance().GetModule<RewardModule>().GetRewardCountWithoutSpecial()
            };
            return info;
        }

        public override void Stop()
        {
            PlayerController.instance.onEndPointTriggered -= SendLevelPass;
        }
    }
}
