/*
 * Container that holds the one stage background. BuildBackground destroys any earlier background
 * and creates a plain or custom one, depending on whether image info is given. Once the new object
 * reaches the stage, it raises BackgroundBuildEvent. After that it puts back the background's
 * initial colour when edit play stops, when edit mode is left and on replay.
 */
using System;
using Script.Manager.Level;
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore.Container;

namespace Script.Module.Stage.StageBackground
{
    public class ForeBackgroundContainer: StageContainerBase
    {
        private Background _background;

        public event Action BackgroundBuildEvent;

        protected override string GetContainerName()
        {
            return "ForeBackground";
        }

        public Background BuildBackground(int srcId, BackgroundInfo info = null)
        {
            if (_background)
            {
                _background.Destroy();
                _background = null;
            }

            _background = info == null ? new Background(srcId) : new CustomBackground(srcId, info);
            _background.AddToStageEvent += OnContentCreated;
            AddObject(_background);
            return _background;
        }

        private void OnContentCreated(CoreObject coreObject)
        {
            // Unsubscribes first so the build notice fires once for each background created.
            _background.AddToStageEvent -= OnContentCreated;
            BackgroundBuildEvent?.Invoke();
            LevelManager.GetInstance ().LevelEditPlayEvent += OnEditPlay;
            LevelManager.GetInstance().LevelEditQuitEvent += OnRestoreColor;
            LevelManager.GetInstance ().LevelReplayEvent += OnRestoreColor;
        }

        private void OnEditPlay (bool isRun)
        {
            // Only a stop (false) restores the colour; starting edit play keeps the current
            // colour.
            if (!isRun)
            {
                OnRestoreColor ();
            }
        }

        private void OnRestoreColor ()
        {
            LevelManager.GetInstance().BackgroundColorTo(GetBackground().GetBackgroundInitColor());
        }

        public Background GetBackground()
        {
            return _background;
        }
    }
}
