/*
 * The base class for main editor UI widgets. On init it subscribes to game-state changes and
 * registers itself with UIEventDispatcher. It then routes each state to a virtual hook that
 * subclasses override. By default a widget is visible in Edit, hidden in EditPlay and GamePlay,
 * and unchanged in Empty. The key handlers return true by default, which lets MainUIController
 * keep passing the key on.
 */
using Script.Interfaces;
using Script.Manager.Game.State;
using Script.Manager.GameAudio;
using Script.Module.Control;
using Script.Module.UI;
using UgcCore.EventCore;
using UnityEngine;

namespace Script.UILogic.MainUILogic
{
    public class MainUI : GameUIMono, IEditorKeyboardEventHandler
    {
        protected override void OnInited()
        {
            base.OnInited();
            _gameManager.GameStateChangedEvent += OnGameStateChangedEvent;
            UIEventDispatcher.GetInstance().AddMainUI(this);
        }

        private void OnGameStateChangedEvent(GameStateDefine obj)
        {
            // States with no case here, such as MoveStage, call no hook and leave visibility as it
            // is.
            switch (obj)
            {
                case GameStateDefine.Edit:
                    OnEditState();
                    break;
                case GameStateDefine.EditPlay:
                    OnEditPlayState();
                    break;
                case GameStateDefine.GamePlay:
                    OnPlayState();
                    break;
                case GameStateDefine.Empty:
                    OnEmptyState();
                    break;
            }
        }

        protected virtual void OnEditState()
        {
            base.Visible = true;
        }

        protected virtual void OnEmptyState()
        {
            
        }

        protected virtual void OnEditPlayState()
        {
            base.Visible = false;
        }
        protected virtual void OnPlayState()
        {
            base.Visible = false;
        }

        /// <summary>
        /// Every main UI uses layer 1 unless a subclass overrides this.
        /// </summary>
        public override int GetLayerIndex()
        {
            return 1;
        }

        public virtual bool OnKeyDown(string key)
        {
            return true;
        }
        public virtual bool OnKeyUp(string key)
        {
            return true;
        }
    }
}
