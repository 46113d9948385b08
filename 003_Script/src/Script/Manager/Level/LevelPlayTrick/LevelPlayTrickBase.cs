/*
 * Holds the parts shared by every play mode: the cached game singletons, player setup from the
 * level's player data, and the player's death hooks. Death is handled in two steps. PlayerDie
 * stops audio, track and camera and then calls OnPlayerDie. PlayerDieComplete stops the player and
 * then calls OnPlayerDieComplete. Subclasses fill in both steps.
 */
using Script.Manager.Level.LevelLoader;
using Script.Manager.Game;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Manager.Storage;
using Script.Module.Storage.UserStorage;
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore.StageGizmos;
using UnityEngine;
using UnityEngine.Events;

namespace Script.Manager.Level.LevelPlayTrick
{
    public class LevelPlayTrickBase
    {
        protected string _levelId;

        protected Player _player;
        protected LevelHandlerBase _levelHandler;
        protected LevelManager _levelManager;
        protected GameManager _gameManager;
        protected GameApplication _gameApplication;

        /// <summary>
        /// The constructor caches managers and the player. The level handler and id are read only
        /// in Start, which must run before InitPlayer or GetLevelPlayerData are used.
        /// </summary>
        protected LevelPlayTrickBase()
        {
            _gameManager = GameManager.GetInstance();
            _gameApplication = _gameManager.GetApplication();
            _player = ObjectManager.GetInstance().GetPlayer();
            _levelManager = LevelManager.GetInstance();
        }

        public virtual void Start()
        {
            _levelHandler = _levelManager.GetLevelHandler();
            _levelId = _levelHandler.LevelId;
        }

        protected virtual void InitPlayer()
        {
            LevelPlayerData data = _levelHandler.GetLevelPlayerData();
            _player.Stop();
            _player.SetPlayerSpeedLevel(data.SpeedLevel);
            _player.SetPosition(GetStartPoint());
            _player.ShouldProcessHoverJump = LocalStorageManager.GetInstance()
                .GetUserData<SettingUserData>("setting_user_data").JumpsIsOn;
            _player.SetGravity(data.Gravity);
            _player.SetJumpHeight(data.JumpHeight);
            // Removing before adding keeps a single subscription when InitPlayer runs again on
            // replay or revive.
            _player.DieEvent -= PlayerDie;
            _player.DieCompleteEvent -= PlayerDieComplete;
            _player.DieEvent += PlayerDie;
            _player.DieCompleteEvent += PlayerDieComplete;
        }

        private void PlayerDie(CoreObject coreObject)
        {
            // Each handler unhooks itself, so one death fires once until InitPlayer hooks it
            // again.
            _player.DieEvent -= PlayerDie;
            //角色销毁，暂停音乐与关卡
            Manager.GameAudio.AudioManager.GetInstance().StopPlay();
            _gameApplication.AppStage.GetGizmos<StageGizmosTrack>().StopTrack();
            _gameApplication.AppCamera.Stop();
            OnPlayerDie();
        }

        private void PlayerDieComplete()
        {
            _player.DieCompleteEvent -= PlayerDieComplete;
            _player.Stop();
            OnPlayerDieComplete();
        }

        protected Vector2 GetStartPoint()
        {
            // The born point is offset by half the player's size, cast to Vector2.
            return _levelManager.GetBornPoint() + (Vector2)_player.GetHalfSize();
        }

        protected virtual void OnPlayerDie()
        {
        }

        protected virtual void OnPlayerDieComplete()
        {
        }

        protected virtual void Clear()
        {
            _player.DieEvent -= PlayerDie;
            _player.DieCompleteEvent -= PlayerDieComplete;
        }

        public virtual void Destroy()
        {
            _player.DieEvent -= PlayerDie;
            _player.DieCompleteEvent -= PlayerDieComplete;
        }
    }
}
