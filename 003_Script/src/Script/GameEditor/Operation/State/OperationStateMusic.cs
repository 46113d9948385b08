/*
 * Plays the level's audio while a progress bar moves across the stage, changing the bar's speed as
 * it passes speed blocks. On entry the start position is the larger of half the stage side length
 * and the camera view bounds' x. LevelManager supplies the speed and audio offset for that
 * position, and speed blocks beyond it are sorted left to right. While any blocks remain, a
 * fixed-update handler compares the bar with the nearest one and applies its speed level. Leaving
 * stops the audio and the bar and removes the handler.
 */
using System.Collections.Generic;
using Script.GameEditor.EditorAction;
using Script.Manager.Config;
using Script.Manager.GameAudio;
using Script.Manager.Level;
using Script.Manager.Object;
using Script.Manager.Object.ObjectLogic;
using Script.Operation;
using Script.Operation.Params;
using UgcCore.Define;
using UgcCore.GameApplicationCore;
using UgcCore.ObjectCore.Logic;
using UgcCore.StageCore.Gizmos;
using UgcCore.StageCore.StageGizmos;
using UgcCore.TimerCore;
using UnityEngine;
using UgcCore.Enums;

namespace Script.GameEditor.Operation.State
{
    public class OperationStateMusic : OperationStateBase
    {
        private StageGizmosMusicProgressBar _musicPlayProgressBar;
        /// <summary>
        /// Initial speed from GetLevelStartInfo, passed to the progress bar on entry; later speed
        /// changes go to the bar directly.
        /// </summary>
        private float _playerSpeed;

        /// <summary>
        /// Speed blocks still ahead of the bar, nearest first; CheckSpeed consumes them from the
        /// front.
        /// </summary>
        private List<SpeedBlock> _leftSpeedBlocks;

        private PhysicsPlayerSettings _physicsPlayerSettings;

        public override OperationStateBase Init(GameApplication gameApplication, GameStateEdit gameStateEdit)
        {
            base.Init(gameApplication, gameStateEdit);
            _musicPlayProgressBar = _gameApplication.AppStage.GetGizmos<StageGizmosMusicProgressBar>();
            return this;
        }

        public override void EnterState(StateParams stateParams = null)
        {
            base.EnterState(stateParams);
            _physicsPlayerSettings = DataConfigManager.GetInstance().GetDefaultPlayerData(LevelMode.None);
            Rect cameraViewBounds = _gameApplication.AppCamera.GetViewBounds();
            float stageHeight = _gameApplication.GameApplicationConfig.StageConfigData.GetStageHeight();
            // With a side length of 2 and a view x of 10 the start is 10; with a view x of 0.4 it
            // is 1.
            float startPosition = Mathf.Max(_gameApplication.AppStage.GetStageConfig().SideLength * 0.5f, cameraViewBounds.x);
            var startOffset = 0f;
            // Runs before CheckSpeed is registered below, since registration depends on the list
            // being filled.
            CaculateLeftSpeedBlock(startPosition);
            LevelManager.GetInstance().GetLevelStartInfo(startPosition, out _playerSpeed, out startOffset);
            _musicPlayProgressBar.Start(stageHeight, startPosition, _playerSpeed);
            AudioSavedInfo audioData = LevelManager.GetInstance().GetCurrentLevelInfo().AudioSavedInfoData;
            AudioManager.GetInstance().PlayAudio(audioData, startOffset, 0f, false);

            // Registered only when at least one block lies ahead, because CheckSpeed reads index 0
            // without checking.
            if (_leftSpeedBlocks != null && _leftSpeedBlocks.Count > 0)
            {
                Timer.AddFixedUpdateEvent(CheckSpeed);
            }
        }

        /// <summary>
        /// Keeps only blocks strictly to the right of startPosition, and a null result from the
        /// object manager leaves the list empty. The sort orders blocks by x ascending.
        /// </summary>
        private void CaculateLeftSpeedBlock(float startPosition)
        {
            Dictionary<int, EditObject> speedBlocks = ObjectManager.GetInstance().GetObjectListByType(ObjectType.SpeedBlock);
            _leftSpeedBlocks = new();
            if (speedBlocks == null)
            {
                return;
            }
            foreach (EditObject editObject in speedBlocks.Values)
            {
                if (editObject.GetPosition().x > startPosition)
                {
                    _leftSpeedBlocks.Add(editObject as SpeedBlock);
                }
            }
            _leftSpeedBlocks.Sort((left, right) =>
                left == null || right == null ? 0 : left.GetPosition().x.CompareTo(right.GetPosition().x));
        }

        /// <summary>
        /// Consumes at most one block per fixed update, looking up the new speed in the default
        /// player settings' speedList by the block's speed level. The handler removes itself once
        /// no block is left.
        /// </summary>
        private void CheckSpeed(float obj)
        {
            var leftSpeedBlock = _leftSpeedBlocks[0];
            if (leftSpeedBlock.GetPosition().x < _musicPlayProgressBar.GetPosition().x)
            {
                var playerSpeed = _physicsPlayerSettings.speedList[(int)leftSpeedBlock.GetSpeedLevel()];
                _musicPlayProgressBar.SetSpeed(playerSpeed);
                _leftSpeedBlocks.RemoveAt(0);
            }

            if (_leftSpeedBlocks.Count == 0)
            {
                Timer.RemoveFixedUpdateEvent(CheckSpeed);
            }
        }

        public override void LeaveState()
        {
            base.LeaveState();
            AudioManager.GetInstance().StopPlay();
            _musicPlayProgressBar.Stop();
            // Covers leaving while blocks are still ahead of the bar.
            Timer.RemoveFixedUpdateEvent(CheckSpeed);
        }

        protected override void OnKeyDelete()
        {
        }
    }
}
