/*
 * Passes a shooter level when the player triggers the end point or, on a fixed-step check, moves
 * past MaxRightColumn plus 1, and then reports a LevelPassInfo to LevelManager. Unlike the parkour
 * checker, it has no pass-once flag. Repeats are blocked only because SendLevelPass removes both
 * triggers, so calling Start again re-arms the checker for a second pass. The completion panel
 * choice comes from the play trick.
 */
using Script.Manager.Game;
using Script.Manager.Level.LevelPlayTrick;
using Script.Manager.Object;
using Script.Module.GameReward;
using Script.Manager.Object.ObjectLogic;
using UgcCore.ObjectCore.Logic;
using UgcCore.TimerCore;

namespace Script.Manager.Level.LevelResult
{
    public class LevelShooterModeChecker : LevelPassCheckerBase
    {
        private Player _player;

        public LevelShooterModeChecker(LevelPlayNormalTrick playTrick) : base(playTrick)
        {
        }

        public override void Start()
        {
            _player = ObjectManager.GetInstance().GetPlayer();
            // Removing the check before adding it keeps it from being registered twice when Start
            // runs again.
            Timer.RemoveFixedUpdateEvent(CheckLevelPass);
            Timer.AddFixedUpdateEvent(CheckLevelPass);
            PlayerController.instance.onEndPointTriggered += SendLevelPass;
        }

        private void CheckLevelPass(float time)
        {
            // For example, with MaxRightColumn 10 the pass fires on the first fixed step where x
            // is above 11.
            if (_player.GetPosition().x > LevelManager.GetInstance().GetCurrentLevelStageData().MaxRightColumn+1)
            {
                SendLevelPass();
            }
        }

        /// <summary>
        /// The end point subscription and the per-step check are removed here.
        /// </summary>
        private void SendLevelPass()
        {
            Timer.RemoveFixedUpdateEvent(CheckLevelPass);
            PlayerController.instance.onEndPointTriggered -= SendLevelPass;
            // Both triggers are removed before PassLevel, so neither can call back into this
            // method while the pass is being handled.
            LevelManager.GetInstance().PassLevel(OnLevelPass());
        }

        private LevelPassInfo OnLevelPass()
        {
            LevelPassInfo info = new LevelPassInfo()
            {
                ProcessCompletePanel = _levelTrick.IsProcessCompletePanel(),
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
            Timer.RemoveFixedUpdateEvent(CheckLevelPass);
            PlayerController.instance.onEndPointTriggered -= SendLevelPass;
        }
    }
}
