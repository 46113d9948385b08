/*
 * Stage container named "StartWall" that stacks wall pieces in one column to cover the stage
 * height. BuildWall destroys any walls it made before, then reads the default wall resource from
 * config and creates new pieces. DestroyStartWall destroys only the pieces tracked in _wallList.
 */
using System.Collections.Generic;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.Game;
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UgcCore.ResourcesCore;
using UgcCore.StageCore.Container;
using UgcCore.StageCore.StageGizmos;
using UnityEngine;

namespace Script.Module.Stage.StageStartWall
{
    public class StartWallContainer : StageContainerBase
    {
        protected override string GetContainerName()
        {
            return "StartWall";
        }
        
        /// <summary>
        /// Holds only the walls made by BuildWall, so DestroyStartWall removes exactly those.
        /// </summary>
        private readonly List<StartWall> _wallList = new List<StartWall>();
        
        public void BuildWall()
        {
            DestroyStartWall();
            var wallSrcId = DataConfigManager.GetInstance().GetConfigData<LevelConfigData>("level_data").DefaultStartWallSrcId;
            
            var objectResourceItemData = DataConfigManager.GetInstance().GetConfigData<ResourcesConfigData>("resource_list_data")
                .GetObjectResourceItemDatas()[wallSrcId];

            // Rounded up so the stack reaches at least the stage height. A height of 10 with
            // pieces 3 tall gives ceil(3.33) = 4 pieces.
            var startWallCount = Mathf.Ceil(_gameApplication.AppStage.GetStageConfig().GetStageHeight() /
                                            objectResourceItemData.Height);
            for (var i = 0; i < startWallCount; i++)
            {
                CoreObjectData coreObjectData = new CommonObjectData();
                coreObjectData.SrcId = wallSrcId;
                coreObjectData.Position.x = -_gameApplication.AppStage.GetStageConfig().HalfGridSize.x;
                // Piece i sits half a cell plus GroundRow up, stepping by piece height. With half
                // cell 0.5, GroundRow 1 and height 3 this gives y 1.5, 4.5, 7.5.
                coreObjectData.Position.y = _gameApplication.AppStage.GetStageConfig().HalfGridSize.y +
                                            _gameApplication.AppStage.GetStageConfig().GroundRow +
                                            i * objectResourceItemData.Height;
                var startWall = new StartWall(coreObjectData);
                AddObject(startWall);
                _wallList.Add(startWall);
            }
        }
        
        public void DestroyStartWall()
        {
            foreach (var t in _wallList)
            {
                t.Destroy();
            }
            _wallList.Clear();
        }
    }
}
