/*
 * Runs a local level as a continuous practice loop: after the death animation finishes, and after
 * a pass, the level is replayed at once. The base class does its cleanup first (Clear on death,
 * stopping player and camera on pass) before ReplayLevel is requested.
 */
using Script.Events;
using Script.Manager.GameAudio;
using Script.Manager.Level.LevelLoader;
using Script.Manager.Level.LevelResult;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Storage;
using Script.Manager.Storage.UserStorage;
using Script.Module.Revive;
using UgcCore.Interfaces;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore;
using UgcCore.StageCore.StageGizmos;
using UgcCore.TimerCore;
using UnityEngine;
using UnityEngine.Profiling;


namespace Script.Manager.Level.LevelPlayTrick
{
    public class LevelPlayLocalTrick : LevelPlayNormalTrick
    {
        public LevelPlayLocalTrick()
        {
            _levelType = LevelType.Local;
        }

        protected override void OnPlayerDieComplete()
        {
            base.OnPlayerDieComplete();
            _levelManager.ReplayLevel();
        }

        protected override void OnLevelPass(LevelPassInfo levelPassInfo)
        {
            base.OnLevelPass(levelPassInfo);
            _levelManager.ReplayLevel();
        }
    }
}
