/*
 * Drives a single play of a level. It hooks LevelManager events in the constructor and the
 * player's input events in Start, then moves through load, start, death, revive, replay, pass and
 * quit. On load and replay it resets the player and places the camera from the start point. On
 * death it computes progress from the player's x position and reports a failure. On revive it puts
 * the player at the last triggered checkpoint and resumes after a delay. Shared state such as
 * _progress, _isDieComplete and the pass checker is reset at these steps, and ClearWhenQuit undoes
 * every subscription.
 */
using System;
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
using UgcCore.TimerCore;
using UnityEngine;
using UnityEngine.Profiling;


namespace Script.Manager.Level.LevelPlayTrick
{
    public class LevelPlayNormalTrick : LevelPlayTrickBase
    {
        /// <summary>
        /// Real time of the last StartCheckLevel. GetUseTime and OnLevelFail measure from here, so
        /// a revive restarts the clock.
        /// </summary>
        protected float _lastTime;
        protected float _useTime;

        /// <summary>
        /// Fraction of the level reached: 0 at start, player x over MaxRightColumn on death, 1 on
        /// pass. It is not clamped here.
        /// </summary>
        protected float _progress;
        protected LevelType _levelType;

        protected string _author;

        /// <summary>
        /// Attempt counter: 1 at Start, plus one for each death, and 0 after a pass.
        /// </summary>
        protected int _playTime = 1;
        /// <summary>
        /// Deaths in a row with no jump, jump-end or attack input in between.
        /// </summary>
        protected int _recordDieCount;

        protected LevelPassCheckerBase _levelPassChecker;

        protected TimerDelay _delayStart;

        protected ReviveCheckPoint _currentCheckPoint;

        /// <summary>
        /// True between the end of the death animation and the next replay, revive or death.
        /// Subclasses use it to choose between an immediate replay and a deferred one.
        /// </summary>
        protected bool _isDieComplete;

        /// <summary>
        /// Events hooked here stay attached until ClearWhenQuit.
        /// </summary>
        protected LevelPlayNormalTrick() : base()
        {
            _levelManager.LevelBeforePlayEvent += OnLevelBeforePlay;
            _levelManager.LevelStartEvent += OnRealPlay;
            _levelManager.LevelPlayInitedEvent += OnLevelInited;
            _levelManager.LevelPassEvent += OnLevelPass;
            _levelManager.LevelReviveEvent += OnLevelRevive;
        }

        private void OnLevelBeforePlay(string id)
        {
            LevelMode mode = LevelManager.GetInstance().GetLevelMode(id);
            _player.SetMode(mode);
            _player.SetConfigData(Config.DataConfigManager.GetInstance().GetDefaultPlayerData(mode));
        }

        protected virtual void OnLevelInited()
        {
            _levelManager.LevelReplayEvent += OnLevelReplay;
            // Runs once because it unhooks itself, so the replay hook and the revive timer are
            // made a single time per play. ReviveFromReviveCheckPoint needs the timer created
            // here.
            _levelManager.LevelPlayInitedEvent -= OnLevelInited;
            _delayStart = new TimerDelay(GetReviveDelay(), DelayRevive);
        }

        public override void Start()
        {
            base.Start();
            _isDieComplete = false;
            _useTime = 0;
            _playTime = 1;
            _recordDieCount = 0;
            // LevelLoadedEvent is one-shot, because OnLevelLoaded unhooks it.
            _levelHandler.LevelLoadedEvent += OnLevelLoaded;
            _levelManager.LevelPlayQuitEvent += OnLevelQuit;
            _player.ProcessJumpEvent += OnProcessAction;
            _player.ProcessJumpEndEvent += OnProcessAction;
            _player.ProcessAttackEvent += OnProcessAction;
        }

        private void OnProcessAction()
        {
            _recordDieCount = 0;
        }

        private void OnLevelQuit()
        {
            ClearWhenQuit();
        }

        private void OnLevelLoaded()
        {
            _levelHandler.LevelLoadedEvent -= OnLevelLoaded;
            InitPlayer();
            InitCamera(GetStartPoint());
            CameraStart();
        }


        protected void InitCamera(Vector2 startPoint)
        {
            float stageHeight = _gameApplication.GameApplicationConfig.StageConfigData.GetStageHeight();
            Rect rect = _gameApplication.AppCamera.GetViewBounds();
            // The point moves left by 1.5 side lengths to mark the view's left edge, is clamped at
            // 0, then moves right by half the view width to give the camera centre. With x 10,
            // side 1 and width 16 the centre is 16.5; with x 1 it is 8. The y value is clamped so
            // the view stays inside the stage height.
            startPoint.x += -1.5f * _gameApplication.AppStage.GetStageConfig().SideLength;
            startPoint.x = Mathf.Max(startPoint.x, 0);
            startPoint.x += rect.width * 0.5f;
            startPoint.y = Mathf.Clamp(startPoint.y, rect.height * 0.5f, stageHeight - rect.height * 0.5f);
            _gameApplication.AppCamera.MoveTo(startPoint);
        }

        protected void CameraStart()
        {
            _gameApplication.AppCamera.StartFollow(_player);
        }

        protected override void OnPlayerDie()
        {
            base.OnPlayerDie();
            _isDieComplete = false;
            _playTime++;
            // For example, x 45 on a stage with MaxRightColumn 90 gives 0.5.
            _progress = _player.GetPosition().x / _levelManager.GetCurrentLevelStageData().MaxRightColumn;
            StopSound();
            _levelPassChecker?.Stop();
            _recordDieCount++;
            // After five deaths in a row without input the count restarts, and in External mode
            // the level is also paused.
            if (_recordDieCount >= 5)
            {
                if (_levelManager.GetLevelMode() == LevelMode.External)
                {
                    LevelManager.GetInstance().PauseLevel();
                }

                _recordDieCount = 0;
            }

            // The failure is reported from the death itself, before the death animation completes.
            OnLevelFail();
        }

        protected override void OnPlayerDieComplete()
        {
            base.OnPlayerDieComplete();
            _isDieComplete = true;
            // Clear runs before subclass overrides act, because they call this base first.
            Clear();
        }

        protected virtual void OnLevelReplay()
        {
            _isDieComplete = false;
            StopSound();
            // Objects are restored before InitPlayer re-hooks the die events and resets the
            // player.
            ObjectManager.GetInstance().Restore();
            InitPlayer();
            InitCamera(GetStartPoint());
            CameraStart();
        }

        protected virtual void OnLevelPass(LevelPassInfo levelPassInfo)
        {
            _progress = 1;
            _levelPassChecker?.Stop();
            _player.Stop();
            _playTime = 0;
            _player.MoveOutView();
            _gameApplication.AppCamera.Stop();
        }

        public float GetUseTime()
        {
            // Each call recomputes the elapsed time and stores it in _useTime.
            _useTime = Time.realtimeSinceStartup - _lastTime;
            return _useTime;
        }

        public string GetAuthor()
        {
            return _author;
        }

        public int GetPlayTime()
        {
            return _playTime;
        }

        public LevelType GetPlayLevelType()
        {
            return _levelType;
        }

        public virtual bool IsProcessCompletePanel()
        {
            return true;
        }

        protected virtual void OnLevelFail()
        {
            _levelPassChecker?.Stop();
            _useTime = Time.realtimeSinceStartup - _lastTime;
            LevelFailInfo levelFailInfo = new LevelFailInfo
            {
                Progress = _progress,
                Distance = _player.GetPosition().x
            };
            _levelManager.FailLevel(levelFailInfo);
        }

        protected virtual void OnRealPlay()
        {
            _progress = 0f;
            PlayAudio();
            _player.Start();
            StartCheckLevel();
        }

        protected void StartCheckLevel()
        {
            _lastTime = Time.realtimeSinceStartup;
            // Stopping the previous checker keeps only one checker running.
            _levelPassChecker?.Stop();
            _levelPassChecker = LevelPassChecker.CreateLevelChecker(this);
            _levelPassChecker.Start();
        }

        protected virtual void OnLevelRevive(int frame)
        {
            // The checkpoint is kept in _currentCheckPoint because DelayRevive later reads its
            // music time and saved player state.
            _currentCheckPoint = _gameManager.GetModule<ReviveModule>().GetLastTriggeredPoint();
            ReviveFromReviveCheckPoint(_currentCheckPoint, frame);
        }

        protected virtual float GetReviveDelay()
        {
            return 2f;
        }

        protected virtual void ReviveFromReviveCheckPoint(ReviveCheckPoint reviveBlock, int frame)
        {
            _isDieComplete = false;
            _levelManager.GetLevelStartInfo(reviveBlock.GetPosition().x, out var startSpeed, out var startMusicTime);
            ObjectManager.GetInstance().Revive(frame);
            InitPlayer();
            // InitPlayer placed the player at the level start; this moves it to the checkpoint.
            _player.SetPosition(reviveBlock.GetPosition());
            Vector2 cameraPosition = reviveBlock.GetPosition();
            // The camera point is shifted left by the configured view offset and right by 1.5 side
            // lengths, which InitCamera takes back off. The result is that the checkpoint x minus
            // the offset becomes the view's left edge.
            cameraPosition.x -= Config.DataConfigManager.GetInstance()
                .GetConfigData<Config.ConfigData.GameCameraData>("camera_data").LeftViewLineOffset;
            cameraPosition.x += 1.5f * _gameApplication.AppStage.GetStageConfig().SideLength;
            InitCamera(cameraPosition);
            // Play resumes in DelayRevive when the delay from GetReviveDelay, 2 by default, runs
            // out.
            _delayStart.Start();
        }

        protected void DelayRevive()
        {
            StartCheckLevel();
            // Music restarts at the checkpoint's saved time and runs to the level's end time.
            AudioManager.GetInstance().PlayCurrentAudio(_currentCheckPoint.GetReviveMusicTime(),
                _levelManager.GetCurrentLevelInfo().AudioSavedInfoData.EndTime);
            _player.Start();
            // The saved player state is applied after Start.
            _player.InitState(_currentCheckPoint.GetSavedPlayerState());
            CameraStart();
        }

        protected void PlayAudio()
        {
            // The start point is shifted back by half a grid cell before the music start time is
            // looked up.
            float startX = GetStartPoint().x - _gameApplication.AppStage.GetStageConfig().HalfGridSize.x;
            _levelManager.GetLevelStartInfo(startX, out var startSpeed, out float startTime);
            float endTime = _levelManager.GetCurrentLevelInfo().AudioSavedInfoData.EndTime;
            AudioManager.GetInstance().PlayCurrentAudio(startTime, endTime, true);
        }

        protected override void Clear()
        {
            base.Clear();
            _player.Stop();
            _player.MoveOutView();
            _gameApplication.AppCamera.Stop();
            StopSound();
            _levelPassChecker?.Stop();
            // The revive timer is stopped too, so a pending revive does not restart play after
            // cleanup.
            _delayStart?.Stop();
        }

        protected void StopSound()
        {
            AudioManager.GetInstance().StopPlay();
        }

        /// <summary>
        /// Called through LevelPlayQuitEvent. It reverses every subscription made in the
        /// constructor, Start and OnLevelInited, then detaches the die handlers.
        /// </summary>
        protected virtual void ClearWhenQuit()
        {
            Clear();
            _levelManager.LevelReplayEvent -= OnLevelReplay;
            _levelManager.LevelPlayQuitEvent -= OnLevelQuit;
            _levelHandler.LevelLoadedEvent -= OnLevelLoaded;
            _levelManager.LevelPlayInitedEvent -= OnLevelInited;
            _levelManager.LevelStartEvent -= OnRealPlay;
            _levelManager.LevelBeforePlayEvent -= OnLevelBeforePlay;
            _levelManager.LevelPassEvent -= OnLevelPass;
            _levelManager.LevelReviveEvent -= OnLevelRevive;
            _player.ProcessJumpEvent -= OnProcessAction;
            _player.ProcessJumpEndEvent -= OnProcessAction;
            _player.ProcessAttackEvent -= OnProcessAction;
            Destroy();
        }
    }
}
