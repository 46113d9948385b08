/*
 * Connects the application's stage to level lifecycle events from LevelManager. At init it
 * registers its containers and gizmos, reads the stage config and saved settings, and subscribes
 * to the edit, play, replay, revive and quit events. For editing it waits for the level handler's
 * load event, then builds the background, column count, audio track and start wall, and raises
 * StageInitedEvent. For playing it clears the stage and waits for LevelPlayInitedEvent before
 * building background, ground and start wall. Handle and grid visibility are kept in fields and
 * can be written back to the "setting_user_data" store.
 */
using System;
using System.Linq;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using Script.Manager.Level;
using Script.Manager.Level.LevelLoader;
using Script.Module.Account;
using Script.Module.Effects;
using Script.Module.Revive;
using Script.Module.Stage.Gizmos;
using Script.Module.Stage.StageBackground;
using Script.Module.Storage.UserStorage;
using Script.Module.System;
using UgcCore.ResourcesCore;
using UgcCore.StageCore;
using UgcCore.StageCore.Container;
using UgcCore.StageCore.Gizmos;
using UgcCore.StageCore.StageGizmos;
using UnityEngine;
using Script.Manager.Storage;

namespace Script.Module.Stage
{
    /// <summary>
    /// Each handler below reads _levelHandler. Only OnEditLevel and OnPlayLevelInited assign it, so
    /// CreateGround and InitStage must not run before one of them has.
    /// </summary>
    public sealed class StageModule : GameModuleBase
    {
        /// <summary>
        /// Raised at the end of InitStage, so only after an edited level's objects have loaded; the
        /// play path does not raise it.
        /// </summary>
        public event Action StageInitedEvent;
        
        private UgcCore.StageCore.Stage _stage;
        private StageConfigData _stageConfigData;
        private LevelHandlerBase _levelHandler;

        /// <summary>
        /// Both flags start from the saved settings and then mirror the last value passed to
        /// HandleVisible or GridVisible.
        /// </summary>
        private bool _handleVisible;
        private bool _gridVisible;

        private Script.Module.Storage.UserStorage.SettingUserData _currentSettingUserData;

        protected override void OnInited()
        {
            base.OnInited();
            _stageConfigData = GetManager<DataConfigManager>().GetConfigData<StageConfigData>("stage_data");
            _stage = _gameApplication.AppStage;
            // Later methods fetch these containers by type through GetContainer, so they have to
            // be registered here before any level event arrives.
            _stage.AddContainer<StageGround.GroundContainer>();
            _stage.AddContainer<StageStartWall.StartWallContainer>();
            _stage.AddContainer<StageBackground.ForeBackgroundContainer>();
            _stage.AddContainer<StageEffectContainer>();
            _stage.AddGizmos(new StageAudioProcessorGizmos());
            
            _stage.AddGizmos(new StageGizmosLevelTimeLength());
            _stage.AddGizmos(new StageBossPositionGizmos());
            // The reference grid starts hidden; OnEditLevel shows it and OnEditQuit hides it
            // again.
            _stage.GetGizmos<StageGizmosRefGrid>().Visible = false;
            var levelManager = LevelManager.GetInstance();
            levelManager.LevelEditEvent +=OnEditLevel;
            levelManager.LevelEditPlayEvent += OnEditPlayLevel;
            levelManager.LevelEditQuitEvent += OnEditQuit;
            levelManager.LevelPlayQuitEvent += OnPlayQuitLevel;
            levelManager.LevelPlayEvent += OnLevelPlay;
            levelManager.LevelReplayEvent += OnLevelReplay;
            levelManager.LevelReviveEvent += OnLevelRevive;
            _currentSettingUserData = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data");
            _handleVisible = _currentSettingUserData.isSignToggleOn;
            _gridVisible = _currentSettingUserData.isShowGrid;
            // Gizmos start suspended; OnEditLevel resumes them and OnLevelPlay suspends them
            // again.
            _stage.SuspendGizmosVisible();

        }

        /// <summary>
        /// Compares the current background colour with the colour stored on the last triggered
        /// revive point, and starts a colour change only when they differ; equal colours leave the
        /// background as it is.
        /// </summary>
        private void OnLevelRevive(int obj)
        {
            var lastChangeColor = LevelManager.GetInstance().BackgroundColor;
            var toChangeColor = _gameManager.GetModule<ReviveModule>().GetLastTriggeredPoint()
                .TriggeredBackgroundColor;
            if (lastChangeColor.Equals(toChangeColor))
            {
                return;
            }
            LevelManager.GetInstance().BackgroundColorTo(toChangeColor);
        }

        private void OnPlayQuitLevel()
        {
            ClearStage();
        }

        /// <summary>
        /// A replay rebuilds only the ground, using the _levelHandler set when play was last
        /// initialised.
        /// </summary>
        private void OnLevelReplay()
        {
            CreateGround();
        }

        private void OnLevelPlay()
        {
            _stage.SuspendGizmosVisible();
            ClearStage();
            // OnPlayLevelInited removes this subscription itself, so each play event leads to one
            // initialisation.
            LevelManager.GetInstance().LevelPlayInitedEvent += OnPlayLevelInited;
        }
        
        private void OnPlayLevelInited()
        {
            Script.Manager.Object.ObjectManager.GetInstance().GetEditStartPoint().Visible = false;
            _levelHandler = LevelManager.GetInstance().GetLevelHandler();
            LevelManager.GetInstance().LevelPlayInitedEvent -= OnPlayLevelInited;
            LevelManager.GetInstance()
                .CreateBackground(_levelHandler.GetLevelStageData().BackgroundSrcId, _levelHandler.GetLevelStageData().BackgroundInfo);
            CreateGround();
            CreateStartWall();
            // CreateStartWall builds walls only in Free mode, and ClearStage has already destroyed
            // the tracked walls, so in other modes this shows an empty container.
            _stage.GetContainer<StageStartWall.StartWallContainer>().SetVisible(true);
            var levelStageData = _levelHandler.GetLevelStageData();
            _stage.GetGizmos<StageAudioProcessorGizmos>().SetTapOffset(levelStageData.AudioTapOffset);
            _stage.GetGizmos<StageAudioProcessorGizmos>().ProcessTrack(levelStageData.AudioProcesserList);
        }

        private void OnEditQuit()
        {
            _stage.GetGizmos<StageGizmosTrack>().ClearTrack();
            _stage.GetGizmos<StageGizmosRefGrid>().Visible = false;
        }
        
        /// <summary>
        /// Stage setup waits for LevelLoadedEvent. The grid state comes from a fresh read of the
        /// stored settings here, not from _gridVisible.
        /// </summary>
        private void OnEditLevel()
        {
            Script.Manager.Object.ObjectManager.GetInstance().GetEditStartPoint().Visible = true;
            _stage.ResumeGizmosVisible();
            _levelHandler = LevelManager.GetInstance().GetLevelHandler();
            _levelHandler.LevelLoadedEvent += OnLevelObjectLoadedComplete;
            var levelSignUserData = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data");
            _stage.GetGizmos<StageGizmosRefGrid>().Visible = true;
            _stage.GetGizmos<StageGizmosRefGrid>().SetRefGridVisible(levelSignUserData.isShowGrid);
            _stage.GetContainer<StageStartWall.StartWallContainer>().SetVisible(false);
            _stage.GetGizmos<StageGizmosMusicProgressBar>().Clear();
        }

        /// <summary>
        /// true starts a test play: clear track and progress bar, build ground, show the start
        /// wall. false ends it: the track is stopped rather than cleared, the ground is cleared
        /// rather than destroyed, and the wall is hidden.
        /// </summary>
        private void OnEditPlayLevel(bool isStart)
        {
            if (isStart)
            {
                _stage.GetGizmos<StageGizmosTrack>().ClearTrack();
                _stage.GetGizmos<StageGizmosMusicProgressBar>().Clear();
                CreateGround();
                _stage.GetContainer<StageStartWall.StartWallContainer>().SetVisible(true);
            }
            else
            {
                _stage.GetGizmos<StageGizmosTrack>().StopTrack();
                _stage.GetContainer<StageGround.GroundContainer>().ClearGround();
                _stage.GetContainer<StageStartWall.StartWallContainer>().SetVisible(false);
            }


        }
        
        private void OnLevelObjectLoadedComplete()
        {
            // Unsubscribes before setup, so a later load fires InitStage only if OnEditLevel
            // subscribes again.
            _levelHandler.LevelLoadedEvent -= OnLevelObjectLoadedComplete;
            InitStage();
        }

        private void InitStage()
        {
            var levelStageData = _levelHandler.GetLevelStageData();
            LevelManager.GetInstance()
                .CreateBackground(_levelHandler.GetLevelStageData().BackgroundSrcId, _levelHandler.GetLevelStageData().BackgroundInfo);
            // Column count is the level's rightmost column plus the configured extension; for
            // example, 40 + 10 gives 50 columns.
            _stage.SetColumnCount(levelStageData.MaxRightColumn + _stageConfigData.ExtendCount);
            _stage.GetGizmos<StageAudioProcessorGizmos>().SetTapOffset(levelStageData.AudioTapOffset);
            _stage.GetGizmos<StageAudioProcessorGizmos>().ProcessTrack(levelStageData.AudioProcesserList);
            
            CreateStartWall();
            
            StageInitedEvent?.Invoke();
        }
        
        /// <summary>
        /// Destroys ground and start wall objects and clears track and progress bar. It is used
        /// when play starts or is quit.
        /// </summary>
        private void ClearStage()
        {
            _stage.GetGizmos<StageGizmosTrack>().ClearTrack();
            _stage.GetGizmos<StageGizmosMusicProgressBar>().Clear();
            _stage.GetContainer<StageGround.GroundContainer>().DestroyGround();
            _stage.GetContainer<StageStartWall.StartWallContainer>().DestroyStartWall();
        }

        private void CreateGround()
        {
            var levelStageData = _levelHandler.GetLevelStageData();
            // The ground starts one column left of the born point. A born point x of 5 passes 4,
            // with -1 as the last argument.
            _stage.GetContainer<StageGround.GroundContainer>()
                .BuildGround(levelStageData.GroundSrcId, LevelManager.GetInstance().GetBornPoint().x - 1, -1);
        }

        private void CreateStartWall()
        {
            // The mode is read through LevelManager's current handler rather than _levelHandler;
            // only Free mode gets a start wall.
            if (LevelManager.GetInstance().GetLevelHandler().GetLevelInfo().Mode == LevelMode.Free)
            {
                _stage.GetContainer<StageStartWall.StartWallContainer>().BuildWall();
            }
        }
        
        /// <summary>
        /// Switches the Renderer of every active object tagged "HandleIcon", so each such object
        /// needs a Renderer. Storage is written only when needSave is true. Before writing, the
        /// settings are read again, so only isSignToggleOn changes.
        /// </summary>
        public void HandleVisible(bool signToggleIsOn, bool needSave = false)
        {
            _handleVisible = signToggleIsOn;
            var objects = GameObject.FindGameObjectsWithTag("HandleIcon").ToList();
            objects.ForEach(obj =>
            {
                obj.GetComponent<Renderer>().enabled = signToggleIsOn;
            });
            if (!needSave)
            {
                return;
            } 
            _currentSettingUserData = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data");
            _currentSettingUserData.isSignToggleOn = signToggleIsOn;
            LocalStorageManager.GetInstance().SaveUserData("setting_user_data", _currentSettingUserData);
        }

        public bool GetHandleVisible()
        {
            
            return _handleVisible;
        }

        /// <summary>
        /// Unlike HandleVisible, this saves by default. The in-memory settings object and the
        /// application stage's grid gizmo are updated even when needSave is false.
        /// </summary>
        public void GridVisible(bool isVisible, bool needSave = true)
        {
            _gridVisible = isVisible;
            // The stored settings are read again, so a save keeps what other panels stored since.
            _currentSettingUserData = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data");
            _currentSettingUserData.isShowGrid = isVisible;
            GameManager.GetInstance().GetApplication().AppStage.GetGizmos<StageGizmosRefGrid>().SetRefGridVisible(isVisible);
            if (needSave)
            {
                LocalStorageManager.GetInstance().SaveUserData("setting_user_data", _currentSettingUserData);
            }
        }

        public bool GetGridVisible()
        {
            return _gridVisible;
        }
    }
}
