/*
 * Drives the application camera across level edit and play. At init it attaches a
 * FreeCameraController without enabling it, reads "camera_data" from config and turns off Bloom on
 * the main camera. Level events pick the active controller by level mode: FreeCameraController for
 * Free levels and CameraController otherwise. They also reset the camera start point, and play
 * resets the zoom level. ZoomIn and ZoomOut step the camera's view level by one and broadcast a
 * percentage as a StageScaleEvent on the UI event center.
 */
using Script.Events;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Module.Account;
using Script.Module.Effects;
using Script.UILogic;
using Script.UILogic.Common;
using Script.UILogic.MainUILogic;
using UgcCore.CameraCore;
using UgcCore.EventCore;
using UgcCore.EventCore.EventImplements;
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore;
using UgcCore.ResourcesCore;
using UgcCore.TimerCore;
using UgcCore.UICore;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

namespace Script.Module.View
{
    public sealed class ViewModule : GameModuleBase
    {
        private GameCamera _gameCamera;
        private GameCameraData _gameCameraData;
        private LevelInfo _levelInfo;
        /// <summary>
        /// Is never read; GetLevelPercent computes the value fresh on each call.
        /// </summary>
        private int _levelPercent;

        protected override void OnInited()
        {
            base.OnInited();
            _gameCamera = _gameApplication.AppCamera;
            _gameCamera.AddCameraController<FreeCameraController>(false);
            _gameCameraData = GetManager<DataConfigManager>().GetConfigData<GameCameraData>("camera_data");
            LevelManager.GetInstance().LevelEditInitedEvent += OnEditLevel;
            LevelManager.GetInstance().LevelEditPlayEvent += OnEditPlayLevel;
            LevelManager.GetInstance().LevelPlayEvent += OnLevelPlay;
            LevelManager.GetInstance().LevelBeforePlayEvent += OnBeforePlay;
            Camera.main.GetComponent<Bloom>().enabled = false;
        }

        /// <summary>
        /// Picks the controller from the mode of the level about to play, before OnLevelPlay resets
        /// zoom and view.
        /// </summary>
        private void OnBeforePlay(string id)
        {
            LevelMode mode = LevelManager.GetInstance().GetLevelMode(id);
            EnableCameraByMode(mode);
        }

        public float GetPlayCameraSize()
        {
            // Zoom levels count from 1 while ZoomSizeList indexes from 0; a PlayZoomLevel of 3
            // reads element 2.
            return _gameCameraData.ZoomSizeList[_gameCameraData.PlayZoomLevel - 1];
        }

        private void OnEditLevel()
        {
            _levelInfo = LevelManager.GetInstance().GetCurrentLevelInfo();
            // The player mode comes from the level info's Mode, while the camera uses GetLevelMode
            // with the level's id.
            ObjectManager.GetInstance().GetPlayer().SetMode(_levelInfo.Mode);
            EnableCameraByMode(LevelManager.GetInstance().GetLevelMode(_levelInfo.Id));
            ResetView();
        }

        private void OnLevelPlay()
        {
            _levelInfo = LevelManager.GetInstance().GetCurrentLevelInfo();
            ResetScale();
            ResetView();
        }

        private void OnEditPlayLevel(bool isStart)
        {
            _levelInfo = LevelManager.GetInstance().GetCurrentLevelInfo();
            // When isStart is false, only the cached level info is refreshed.
            if (isStart)
            {
                ResetView();
                EnableCameraByMode(LevelManager.GetInstance().GetLevelMode(_levelInfo.Id));
            }
        }

        public void ZoomOut()
        {
            int level = _gameCamera.GetViewLevel();
            level += 1;
            _gameCamera.SetLevel(level);
            ShowScale();
        }

        public void ZoomIn()
        {
            int level = _gameCamera.GetViewLevel();
            level -= 1;
            // Clamped at 1, so zooming in at level 1 keeps level 1.
            _gameCamera.SetLevel(Mathf.Max(1, level));
            ShowScale();
        }

        public int GetLevelPercent()
        {
            int currentLevel = _gameCamera.GetViewLevel();
            int levelPercent = 0;
            // Maps levels 1 to 12 to a display percentage, for example level 5 to 75 and level 8
            // to 100; any other level gives 0.
            switch (currentLevel)
            {
                case 1:
                    levelPercent = 50;
                    break;
                case 2:
                    levelPercent = 55;
                    break;
                case 3:
                    levelPercent = 60;
                    break;
                case 4:
                    levelPercent = 65;
                    break;
                case 5:
                    levelPercent = 75;
                    break;
                case 6:
                    levelPercent = 80;
                    break;
                case 7:
                    levelPercent = 85;
                    break;
                case 8:
                    levelPercent = 100;
                    break;
                case 9:
                    levelPercent = 115;
                    break;
                case 10:
                    levelPercent = 135;
                    break;
                case 11:
                    levelPercent = 165;
                    break;
                case 12:
                    levelPercent = 200;
                    break;
                default:
                    break;
            }

            return levelPercent;
        }

        private void ShowScale()
        {
            int levelPercent = GetLevelPercent();
            // A level outside 1 to 12 gives 0, and then no scale event is dispatched.
            if (levelPercent == 0) return;
            _gameApplication.AppUiCanvas.GetUiEventCenter().DispatchEvent(new StageScaleEvent(levelPercent));
        }

        private void ResetScale()
        {
            _gameCamera.SetLevel(_gameCameraData.PlayZoomLevel);
        }

        private void ResetView()
        {
            // Skipped until a level info has been loaded.
            if (_levelInfo == null) return;
            _gameCamera.ResetCameraStartPoint();
        }

        private void EnableCameraByMode(LevelMode mode)
        {
            // Any mode other than Free enables CameraController.
            if (mode == LevelMode.Free)
            {
                _gameCamera.EnableCameraController<FreeCameraController>(true);
                return;
            }

            _gameCamera.EnableCameraController<CameraController>(true);
        }
    }
}
