/*
 * A decoration whose z rotation is stepped by tapping an EditRotationBar found in its content.
 * Each tap advances the index in DecoDirectionData and applies the angle the data returns to the
 * content's local Euler z. The same angle is applied whenever the content is rebuilt. The bar is
 * shown in edit state and enabled only once the object is located. It is disabled in play, hidden
 * and disabled in edit-play, and shown again by RestoreToEdit. Destroy unsubscribes the tap
 * handler.
 */
using Script.GameEditor.EditTool;
using Script.Interfaces;
using Script.Manager.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class DecoDirection : Decoration, IRestorable
    {
        private EditRotationBar _editDirectionBar;
        private DecoDirectionData _decoDirectionData;


        public DecoDirection(DecoDirectionData objectData) : base(objectData)
        {
        }

        public override int GetLayerIndex()
        {
            return 1;
        }

        protected override void InitContainer()
        {
            base.InitContainer();
            // UpdateDirection and OnTap read this field, so the data given to the constructor must
            // be a DecoDirectionData.
            _decoDirectionData = _objectData as DecoDirectionData;
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            UpdateDirection();
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();

            if (_editDirectionBar)
            {
                _editDirectionBar.enabled = false;
            }
        }

        protected override void EnterEditPlayState()
        {
            base.EnterEditPlayState();

            if (_editDirectionBar == null)
            {
                return;
            }

            _editDirectionBar.SetVisible(false);
            _editDirectionBar.enabled = false;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            // The bar is looked up again on every entry into edit state and may be absent; every
            // later use checks it first.
            _editDirectionBar = _content.transform.GetComponentInChildren<EditRotationBar>();
            
            if (!_editDirectionBar)
            {
                return;
            }

            _editDirectionBar.TapEvent += OnTap;
            _editDirectionBar.SetVisible(true);
            // The bar responds only after the object has been placed; OnLocated enables it when
            // placement happens.
            _editDirectionBar.enabled = IsLocated;
        }


        protected override void OnLocated()
        {
            base.OnLocated();
            if (_editDirectionBar)
            {
                _editDirectionBar.enabled = true;
            }
        }


        private void OnTap()
        {
            _decoDirectionData.IncreaceIndex();
            UpdateDirection();
        }

        private void UpdateDirection()
        {
            // Only z is replaced, so x and y rotation are kept: current (10,0,0) with angle 90
            // becomes (10,0,90).
            var localEulerAngles = _content.transform.localEulerAngles;
            localEulerAngles.z = _decoDirectionData.GetAngle();
            _content.transform.localEulerAngles = localEulerAngles;
        }


        public override void Destroy()
        {
            base.Destroy();

            if (_editDirectionBar)
            {
                _editDirectionBar.TapEvent -= OnTap;
            }
        }


        public void RestoreToEdit()
        {
            if (!_editDirectionBar)
            {
                return;
            }

            _editDirectionBar.enabled = true;
            _editDirectionBar.SetVisible(true);
        }

        /// <summary>
        /// Empty: on play the bar keeps the state that EnterPlayState or EnterEditPlayState gave
        /// it.
        /// </summary>
        public void RestoreToPlay()
        {
        }
    }
}
