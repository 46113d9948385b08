/*
 * A decoration that changes the scene's color effect once the player passes it along x during
 * play. Content loading registers an Update callback with the Timer, and Destroy removes it. The
 * callback acts only while play state has set both _shouldUpdate and _isEffective. It clears
 * _isEffective on firing, so it fires at most once per play entry. In edit state the meshes show
 * and a lazily created GLDraw line marks the block while selected; game-play state hides the
 * meshes.
 */
using System.Collections.Generic;
using System.Linq;
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using UgcCore.TimerCore;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class ColorBlock : Decoration, IRestorable, IPanelEditableObject, IReviveRestore
    {
        private PhysicsProject.GLDraw _glDraw;

        private ColorBlockData _colorBlockData;

        private bool _shouldUpdate;
        
        private bool _isEffective;

        private Player _player;

        public ColorBlock(ColorBlockData objectData) : base(objectData)
        {
            _colorBlockData = objectData;
            // Cached once here; Update reads its position on every tick.
            _player = ObjectManager.GetInstance().GetPlayer();
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            Timer.AddUpdateEvent(Update);

        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _shouldUpdate = true;
            _isEffective = true;
        }

        protected override void EnterGamePlayState()
        {
            base.EnterGamePlayState();
            _content.GetComponentsInChildren<MeshRenderer>().ToList().ForEach(obj => obj.enabled = false);
     
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _shouldUpdate = false;
            _isEffective = false;
            // Stops any color fade started during play so edit mode begins without it.
            PhysicsProject.EffectManager.StopColorAnimation();

            _content.GetComponentsInChildren<MeshRenderer>().ToList().ForEach(obj => obj.enabled = true);
            
            // Created only on the first edit entry and reused afterwards; OnSelected and
            // EditComplete call into it.
            if (_glDraw == null)
            {
                _glDraw = _container.gameObject.AddComponent<PhysicsProject.GLDraw>();
                _glDraw.SetColor(_colorBlockData.currentColor);
                _glDraw.SetTarget(_container.transform);
                _glDraw.SetVisible(false);
                // A vertical segment from y -100 to 100 at z -1, drawn with the container as
                // target.
                var points = new List<Vector3>
                {
                    new Vector3(0, -100, -1),
                    new Vector3(0, 100, -1)
                }; 
                _glDraw.SetPoints(points);
            }
        }

        private void Update(float obj)
        {
            if (!_shouldUpdate) 
                return;
            
            if (!_isEffective)
                return;

            // Example with container x = 10: a player at 10.6 is past 10.5, so the trigger is
            // switched off with no color change. A player at 10.3 reaches the next check and
            // starts the fade. A player already more than half a unit past the block never fades
            // the color.
            if (_player.GetPosition().x > _container.position.x + 0.5f)
            {
                _isEffective = false;
                return;
            }
            
            if (_player.GetPosition().x > _container.position.x )
            {
                _isEffective = false;
                // Fades to the block's current color over fadeOutLength; _isEffective was cleared
                // just before, so this runs once.
                PhysicsProject.EffectManager.ColorTo(_colorBlockData.currentColor, _colorBlockData.fadeOutLength);
            }
        }
        
        public override int GetLayerIndex()
        {
            return -1;
        }
        
        protected override void OnSelected()
        {
            base.OnSelected();
            _glDraw.SetVisible(IsSelected);
        }

        public override void Destroy()
        {
            base.Destroy();
            Timer.RemoveUpdateEvent(Update);
        }

        #region IRestorable, IReviveRestore

        public void RestoreToEdit()
        {
            EnterEditState();
        }

        public void RestoreToPlay()
        {
            // Stops a fade already running before play state re-arms the trigger.
            PhysicsProject.EffectManager.StopColorAnimation();
            EnterPlayState();
        }

        public int GetTriggeredFrame()
        {
            return 0;
        }

        #endregion
        
        public IPanelEditableData GetEditData()
        {
            return _colorBlockData;
        }

        public void EditComplete(IPanelEditableData panelEditableData)
        {
            if (!(panelEditableData is ColorBlockData colorBlockData))
                return;

            // The old color is kept in prevColor before the panel's value replaces it, and the
            // outline color follows the new one.
            _colorBlockData.prevColor = _colorBlockData.currentColor;
            _colorBlockData.currentColor = colorBlockData.currentColor;
            _colorBlockData.fadeOutLength = colorBlockData.fadeOutLength;
            _glDraw.SetColor(_colorBlockData.currentColor);
        }

        int IPanelEditableObject.GetSrcId()
        {
            return base.GetSrcId();
        }
    }
}
