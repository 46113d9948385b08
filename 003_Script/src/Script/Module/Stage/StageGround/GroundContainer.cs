/*
 * Builds a row of identical ground tiles and reuses them as the camera moves, so the row seems
 * endless. Tiles are reused by index across builds, and ClearGround hides them instead of
 * destroying them. While the game is in GamePlay or EditPlay, a fixed-update check moves tiles
 * that left the view by the row length. This happens only to the right in normal levels and in
 * both directions in free-mode levels.
 */
using System;
using System.Collections.Generic;
using Script.Manager.Game;
using Script.Manager.Game.State;
using Script.Manager.Level;
using UgcCore.ObjectCore.Data;
using UgcCore.StageCore.Container;
using UgcCore.TimerCore;
using UnityEngine;

namespace Script.Module.Stage.StageGround
{
    public class GroundContainer : StageContainerBase
    {
        private readonly List<Ground> _groundList = new List<Ground> ();
        /// <summary>
        /// Total row length; the tile count is this divided by the tile width, rounded up.
        /// </summary>
        private float _length;
        private Action CheckFunction;

        protected override void Inited ()
        {
            base.Inited ();
            CheckFunction = CheckRight;
            GameManager.GetInstance ().GameStateChangedEvent += OnGameStateChangedEvent;
            LevelManager.GetInstance ().LevelAfterReviveEvent += OnRevive;
        }
        
        private void OnRevive ()
        {
            // After revival, tile i is placed at the view's left edge plus (i - 1) widths, so tile
            // 0 starts one width left of the view. The list must already hold the built tiles.
            var groupCount = Math.Ceiling (_length / _groundList[0].GetSize ().x);
            for (int i = 0; i < groupCount; i++)
            {
                var pos = _groundList[i].GetPosition ();
                pos.x = _gameApplication.AppCamera.GetViewBounds ().x + (i - 1) * _groundList[i].GetSize ().x;
                _groundList[i].SetPosition (pos);
            }
        }

        public void BuildGround (int groundSrcId, float startX, int count = -1)
        {
            var data = new GroundObjectData (groundSrcId);
            // Build adds half a width back, so the first tile is centred on startX.
            Build (data,  startX - data.HalfSize.x, count);
            CheckFunction = LevelManager.GetInstance ().GetLevelMode () == LevelMode.Free ? CheckAll : CheckRight;
        }
        
        private void OnGameStateChangedEvent (GameStateDefine stateDefine)
        {
            if (stateDefine == GameStateDefine.EditPlay || stateDefine == GameStateDefine.GamePlay) 
                Timer.AddFixedUpdateEvent (CheckUpdate);
            else
                Timer.RemoveFixedUpdateEvent (CheckUpdate);
        }

        private void CheckUpdate (float time)
        {
            CheckFunction.Invoke ();
        }

        private void CheckRight ()
        {
            // Moves at most one tile per tick: the first whose centre plus a full width lies left
            // of the view's left edge. For example, length 24 and width 6 give tiles at 0, 6, 12
            // and 18; once the view's left edge passes 6, the tile at 0 jumps to 24.
            foreach (var ground in _groundList)
            {
                //ground 在相机以左
                if (ground.GetPosition ().x + ground.GetSize ().x < _gameApplication.AppCamera.GetViewBounds ().x)
                {
                    var pos = ground.GetPosition ();
                    pos.x += _length;
                    ground.SetPosition (pos);
                    break;
                }
            }
        }

        private void CheckAll ()
        {
            // Waits until the camera starts moving. Then, in one pass, every tile beyond either
            // edge of the view is moved by the row length in the needed direction.
            if (!_gameApplication.AppCamera.GetIsStartMove ()) return;
            foreach (var ground in _groundList)
            {
                //ground 在相机以左
                if (ground.GetPosition ().x + ground.GetSize ().x < _gameApplication.AppCamera.GetViewBounds ().x)
                {
                    var pos = ground.GetPosition ();
                    pos.x += _length;
                    ground.SetPosition (pos);
                }
                else if (ground.GetPosition ().x - ground.GetSize ().x >
                    _gameApplication.AppCamera.GetViewBounds ().xMax)
                {
                    var pos = ground.GetPosition ();
                    pos.x -= _length;
                    ground.SetPosition (pos);
                }
            }
        }
        
        public void Build (GroundObjectData groundData, float startX, int length = -1)
        {
            var row = _gameApplication.GameApplicationConfig.StageConfigData.GroundRow;
            _length = length < 0 ?
                _gameApplication.GameApplicationConfig.StageConfigData.DefaultGroundNumber : length;
            // For example, length 20 and width 6 give ceil(3.33) = 4 tiles.
            var groupCount = Math.Ceiling (_length / groundData.Size.x);
            for (var i = 0; i < groupCount; i++)
            {
                // Each tile sits half its height below row, so its top edge lies on row.
                groundData.Position = new Vector3 (startX + groundData.HalfSize.x + i * groundData.Size.x,
                    row - groundData.HalfSize.y, groundData.HalfSize.z);
                AddObject (GetGround (groundData, i));
            }

           
        }


        private Ground GetGround (GroundObjectData groundData, int index)
        {
            Ground ground;
            // An existing tile at this index is moved and shown again instead of being created
            // anew.
            if (_groundList.Count > index)
            {
                ground = _groundList[index];
                ground.SetPosition (groundData.Position);
                ground.Visible = true;
            }
            else
            {
                ground = new Ground (groundData);
                _groundList.Add (ground);
            }

            return ground;
        }

        public void ClearGround ()
        {
            foreach (var ground in _groundList)
                ground.Visible = false;
        }

        public void DestroyGround ()
        {
            foreach (var ground in _groundList)
                ground.Destroy ();

            _groundList.Clear ();
        }

        protected override string GetContainerName ()
        {
            return "Ground";
        }
    }
}
