/*
 * Drives a sound trigger whose physics component sits on a "target" child, which is moved along x
 * from the object by the data's offset. Placing the object stores its origin and moves the target.
 * In edit state, a handle icon is shown if the user's sign setting is on, and a green vertical
 * guide line follows the target while the object is selected. GetEditData gives an edit panel the
 * target, the origin and the trigger data.
 */
using System.Collections.Generic;
using Script.Config.ConfigData;
using Script.GameEditor;
using Script.GameEditor.EditTool;
using Script.Interfaces;
using Script.Manager.GameAudio;
using Script.Manager.Object;
using Script.Manager.Object.ObjectData;
using Script.Manager.Storage;
using Script.Module.Object.ObjectData;
using Script.Module.Storage.UserStorage;
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using PhysicsProject;


namespace Script.Manager.Object.ObjectLogic
{
    public class SoundTrigger : CollidableObject, IPanelEditableObject
    {
        private PhysicsItemSoundTrigger _physicsItemSoundTrigger;

        private Vector3 _originPosition;

        private Transform _target;

        private GLDraw _glDraw;
        private readonly SoundTriggerData _soundTriggerData;
        private GameObject _handleIcon;

        public SoundTrigger(SoundTriggerData objectData) : base(objectData)
        {
            _soundTriggerData = objectData;
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // A missing "target" child makes the .transform access throw.
            _target = _content.transform.Find("target").transform;
            _physicsItemSoundTrigger = _target.gameObject.AddComponent<PhysicsItemSoundTrigger>();
            _physicsItemSoundTrigger.Init(this);
            // Trigger detection stays off until play state.
            _physicsItemSoundTrigger.enabled = false;
        }

        protected override void OnLocated()
        {
            base.OnLocated();
            // The origin is saved before the offset is applied. Example: container x 5 with offset
            // 2 puts the target at x 7.
            _originPosition = _container.transform.position;
            var transformPosition = _container.transform.position;
            transformPosition.x += _soundTriggerData.offset;
            _target.position = transformPosition;
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void OnSelected()
        {
            base.OnSelected();
            // The guide line is created in EnterEditState, so selection is expected after edit
            // state.
            _glDraw.SetVisible(IsSelected);
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemSoundTrigger.enabled = true;
        }

        protected override void EnterEditPlayState()
        {
            base.EnterEditPlayState();
            if (_handleIcon)
            {
                _handleIcon.SetActive(false);
            }
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemSoundTrigger.enabled = false;
            _handleIcon = _content.transform.Find("handle_icon").gameObject;
            // Render queue 4000 is Unity's overlay queue, so the icon draws after normal scene
            // geometry.
            _handleIcon.GetComponent<MeshRenderer>().material.renderQueue = 4000;
            // Only the renderer follows the user's sign setting; the icon object itself stays
            // active.
            _handleIcon.GetComponent<MeshRenderer>().enabled = LocalStorageManager.GetInstance().GetUserData<SettingUserData>("setting_user_data").isSignToggleOn;
            _handleIcon.SetActive(true);

            // The guide line is built once: a green segment from y -100 to 100 at z -1 that
            // follows the target, hidden until selection.
            if (_glDraw == null)
            {
                _glDraw = _container.gameObject.AddComponent<GLDraw>();
                _glDraw.SetColor(Color.green);
                _glDraw.SetTarget(_target);
                _glDraw.SetVisible(false);
                var list = new List<Vector3>
                {
                    new Vector3(0f, -100, -1f), new Vector3(0f, 100, -1f)
                };
                _glDraw.SetPoints(list);
            }
        }

        /// <summary>
        /// Builds fresh data on each call; the panel moves the target directly through the
        /// transform it receives.
        /// </summary>
        public IPanelEditableData GetEditData()
        {
            return new PhysicsProject.Scripts.HandlePositionEditData
            {
                Target = _target,
                OriginPos = _originPosition,
                BeatData = _soundTriggerData
            };
        }

        public void EditComplete(IPanelEditableData panelEditableData)
        {
        }

        /// <summary>
        /// The explicit interface member forwards to the base object's source id.
        /// </summary>
        int IPanelEditableObject.GetSrcId()
        {
            return GetSrcId();
        }
    }
}
