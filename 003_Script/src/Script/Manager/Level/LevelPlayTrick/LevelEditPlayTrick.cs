/*
 * Runs a test play of the level being edited. The constructor subscribes to LevelManager's edit
 * event, which loads the default player config, and to its play-inited event, which calls Start.
 * Start sets up the player and camera, listens for the editor run button, and starts a half-second
 * delay. After the delay, audio and the player start, parkour levels begin the track gizmo, and a
 * fixed-step bounds check runs. Play ends at the end point, past the bounds or when the run button
 * turns off, and Clear undoes every hook and stops the player, camera and audio.
 */
using Script.Events;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.GameAudio;
using UgcCore;
using UgcCore.EventCore;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore.StageGizmos;
using UgcCore.TimerCore;
using UgcCore.UICore;
using UnityEngine;

namespace Script.Manager.Level.LevelPlayTrick
{
    public class LevelEditPlayTrick : LevelPlayTrickBase
    {
        /// <summary>
        /// Clear stops this delay, so a test cancelled within the half second never starts the
        /// player or audio.
        /// </summary>
        private readonly TimerDelay _playDelay;
        private StageConfigData _stageConfig;

        public LevelEditPlayTrick()
        {
            _playDelay = new TimerDelay(0.5f, OnRealPlay);
            _levelManager.LevelEditEvent += OnLevelBeforePlay;
            _levelManager.LevelPlayInitedEvent += OnLevelInited;
            _stageConfig = _gameManager.GetManager<DataConfigManager>().GetConfigData<StageConfigData>("stage_data");
        }

        private void OnEndPoint()
        {
            PlayerController.instance.onEndPointTriggered -= OnEndPoint;
            EndPlay();
        }

        /// <summary>
        /// Clears this trick first, then asks LevelManager to leave edit play through
        /// PlayEditLevel(false).
        /// </summary>
        private void EndPlay()
        {
            Clear();
            LevelManager.GetInstance().PlayEditLevel(false);
        }

        private void OnLevelBeforePlay()
        {
           _player.SetConfigData(DataConfigManager.GetInstance().GetDefaultPlayerData(LevelMode.None));
        }

        private void OnLevelInited()
        {
            Start();
        }

        public override void Start()
        {
            base.Start();
            InitPlayer();
            InitCamera();
            _gameApplication.AppUiCanvas.GetUiEventCenter().AddEventListener("EditorRun", OnClickPlayBtn);
            _playDelay.Start();
            PlayerController.instance.onEndPointTriggered += OnEndPoint;
            LevelManager.GetInstance().PlayEditLevelInited();
        }

        private void OnClickPlayBtn(CoreEvent obj)
        {
            // Only an EditorRun event whose IsRun is false stops the test. The event must be an
            // EditPlayEvent, because the cast result is used without a check.
            if ((obj as EditPlayEvent).IsRun)
            {
                return;                    
            }
            
            // Unlike EndPlay, this path also calls Destroy and does not call PlayEditLevel(false).
            Clear();
            Destroy();
        }

        protected virtual void InitCamera()
        {
            // The camera x is the start point moved back one and a half side lengths, floored at
            // 0, then shifted right by half the view width. For example, start x 20, SideLength 4
            // and view width 16 give 20 - 6 = 14, then 14 + 8 = 22. The camera y is clamped so the
            // view stays inside the stage height: height 30 with view height 10 keeps y between 5
            // and 25.
            float height = _gameApplication.GameApplicationConfig.StageConfigData.GetStageHeight();
            Rect viewBounds = _gameApplication.AppCamera.GetViewBounds();
            Vector2 screenPoint = GetStartPoint();
            screenPoint.x += -1.5f * _gameApplication.AppStage.GetStageConfig().SideLength;
            screenPoint.x = Mathf.Max(screenPoint.x, 0);
            screenPoint.x += viewBounds.width * 0.5f;
            screenPoint.y = Mathf.Clamp(screenPoint.y, viewBounds.height * 0.5f,
                height - viewBounds.height * 0.5f);
            _gameApplication.AppCamera.MoveTo(screenPoint);
            _gameApplication.AppCamera.StartFollow(_player);
        }

        /// <summary>
        /// On death, the track gizmo and the fixed-step bounds check stop here, along with whatever
        /// the base class does.
        /// </summary>
        protected override void OnPlayerDie()
        {
            base.OnPlayerDie();
            StageGizmosTrack gizmos = _gameApplication.AppStage.GetGizmos<StageGizmosTrack>();
            gizmos.StopTrack();
            Timer.RemoveFixedUpdateEvent(CheckBounds);
        }

        /// <summary>
        /// Ends the test once the player's x passes the stage_data MaxColumn minus 50. For example,
        /// MaxColumn 1000 ends play at any x above 950.
        /// </summary>
        private void CheckBounds(float time)
        {
            if (_player.GetPosition().x > _stageConfig.MaxColumn - 50)
            {
                EndPlay();
            }
        }

        private void OnRealPlay()
        {
            PlayAudio();
            _player.Start();
            // The track gizmo starts only in parkour mode, while OnPlayerDie stops it in every
            // mode.
            if (_levelManager.GetLevelMode() == LevelMode.Parkour)
            {
                StageGizmosTrack gizmos = _gameApplication.AppStage.GetGizmos<StageGizmosTrack>();
                gizmos.StartTrack(_player);
            }

            Timer.AddFixedUpdateEvent(CheckBounds);
        }

        private void PlayAudio()
        {
            // The start position is the start point x minus half a grid cell, for example 10.5 -
            // 0.5 = 10. LevelManager turns this into an audio time, and playback runs from there
            // to the saved EndTime.
            float startPosition = GetStartPoint().x - _gameApplication.AppStage.GetStageConfig().HalfGridSize.x;
            LevelManager.GetInstance().GetLevelStartInfo(startPosition, out float startSpeed, out float audioTime);
            float endTime = LevelManager.GetInstance().GetCurrentLevelInfo().AudioSavedInfoData.EndTime;
            AudioManager.GetInstance().PlayCurrentAudio(audioTime, endTime, true);
        }

        /// <summary>
        /// Also removes both LevelManager subscriptions made in the constructor, so after Clear
        /// this instance no longer reacts to later edit plays.
        /// </summary>
        protected override void Clear()
        {
            base.Clear();
            _playDelay.Stop();
            _player.Stop();
            _player.MoveOutView();
            _gameApplication.AppCamera.Stop();
            AudioManager.GetInstance().StopPlay();
            _gameApplication.AppUiCanvas.GetUiEventCenter().RemoveListener("EditorRun", OnClickPlayBtn);
            Timer.RemoveFixedUpdateEvent(CheckBounds);
            _levelManager.LevelPlayInitedEvent -= OnLevelInited;
            _levelManager.LevelEditEvent -= OnLevelBeforePlay;
            PlayerController.instance.onEndPointTriggered -= OnEndPoint;
        }
    }
}
