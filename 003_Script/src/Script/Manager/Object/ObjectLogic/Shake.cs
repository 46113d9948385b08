/*
 * Wraps a decoration with a shake physics component that is enabled only in play, or when restored
 * to play. In edit state, any running shake effect is stopped, and a white vertical guide line is
 * drawn through the content while it is selected. In game play, the visible content is hidden.
 */
using System.Collections.Generic;
using PhysicsProject;
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using PhysicsProject.Scripts.Physics;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    public class Shake :Decoration ,IRestorable
    {
        private GLDraw _glDrawer;
        private PhysicsItemShake _physicsItemShake;

        public Shake(Manager.Object.ObjectData.ShakeData objectData) : base (objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // The component is configured from this object's shake settings and starts disabled
            // until play.
            _physicsItemShake = _container.gameObject.AddComponent<PhysicsItemShake>();
            _physicsItemShake.SetSettings(GetConfigData<PhysicsShakeSettings>());
            _physicsItemShake.enabled = false;
        }

        protected override void OnSelected()
        {
            base.OnSelected();
            // The guide line is created in EnterEditState, so selection is expected to come after
            // edit state.
            _glDrawer.SetVisible(IsSelected);
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemShake.enabled = false;
            // Stops any shake still running from play when returning to edit.
            EffectManager.StopShake();
            // The guide line is built once: a white segment from y -100 to 100 at z -1 that
            // follows the content transform and stays hidden until selection.
            if (_glDrawer == null)
            {
                _glDrawer = _content.gameObject.AddComponent<GLDraw>();
                _glDrawer.SetColor(Color.white);
                _glDrawer.SetTarget(_content.transform);
                _glDrawer.SetVisible(false);
                List<Vector3> listPoint = new List<Vector3>();
                Vector3 lineBottom = new Vector3(0f, -100, -1f);
                Vector3 lineTop = new Vector3(0f, 100, -1f);
                listPoint.Add(lineBottom);
                listPoint.Add(lineTop);
                _glDrawer.SetPoints(listPoint);
            }
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemShake.enabled = true;
        }

        protected override void EnterGamePlayState()
        {
            base.EnterGamePlayState();
            // Only the content is hidden; the shake component sits on the container and keeps
            // running.
            _content.SetActive(false);
        }

        public override void Destroy()
        {
            base.Destroy();
        }

        public void RestoreToEdit()
        {
            _physicsItemShake.enabled = false;
        }

        public void RestoreToPlay()
        {
            _physicsItemShake.enabled = true;
        }
    }
}
