/*
 * Passes a parkour level when the player either triggers the end point or, on a fixed-step check,
 * moves past MaxRightColumn plus 1. Both paths go through SendLevelPass. There, a flag makes the
 * pass report only once, and the method then removes the trigger subscription and the fixed-step
 * check. Unlike free mode, the completion panel choice comes from the play trick.
 */
using Script.Manager.Game;
using Script.Manager.Level.LevelPlayTrick;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Module.GameReward;
using UgcCore.ObjectCore.Logic;
using UgcCore.TimerCore;

namespace Script.Manager.Level.LevelResult
{
    public class LevelParkourModeChecker : LevelPassCheckerBase
    {
        private Player _player;
        /// <summary>
        /// Set on the first pass and never reset, so one checker instance reports a pass at most
        /// once, even if Start runs again.
        /// </summary>
        private bool _levelPass;

        public LevelParkourModeChecker(LevelPlayNormalTrick playTrick) : base(playTrick)
        {
        }

        public override void Start()
        {
            _player = ObjectManager.GetInstance().GetPlayer();
            // Removing the check before adding it keeps it from being registered twice when Start
            // is called more than once.
            Timer.RemoveFixedUpdateEvent(CheckLevelPass);
            Timer.AddFixedUpdateEvent(CheckLevelPass);
            PlayerController.instance.onEndPointTriggered += SendLevelPass;
        }

        private void CheckLevelPass(float time)
        {
            // For example, with MaxRightColumn 10 the level passes on the first fixed step where x
            // is above 11.
            if (_player.GetPosition().x > LevelManager.GetInstance().GetCurrentLevelStageData().MaxRightColumn+1)
            {
                SendLevelPass();
            }
        }

        private void SendLevelPass()
        {
            if (_levelPass)
            {
                return;
            }

            // The flag is set before PassLevel, so a trigger or check that fires while the pass is
            // being handled returns early.
            _levelPass = true;
            PlayerController.instance.onEndPointTriggered -= SendLevelPass;
            LevelManager.GetInstance().PassLevel(GetLevelPassInfo());
            Stop();
        }

        private LevelPassInfo GetLevelPassInfo()
        {
            LevelPassInfo info = new LevelPassInfo()
            {
                PlayLevelType = _levelTrick.GetPlayLevelType(),
                Author = _levelTrick.GetAuthor(),
                AttemptCount = _levelTrick.GetPlayTime(),
                UseTime = _levelTrick.GetUseTime(),
                GotSpecialRewardCount = GameManager.GetInstance().GetModule<RewardModule>().GetSpecialRewardCount(),
                GetTotalRewardCount = GameManager.GetInstance().GetModule<RewardModule>().GetRewardCountWithoutSpecial(),
                ProcessCompletePanel = _levelTrick.IsProcessCompletePanel()
            };
            return info;
        }

        public override void Stop()
        {
            Timer.RemoveFixedUpdateEvent(CheckLevelPass);
            PlayerController.instance.onEndPointTriggered -= SendLevelPass;
        }
    }
}
