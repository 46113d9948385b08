/*
 * Spring block whose physics runs in a PhysicsItemSpring component added to the container when
 * content loads. That component gets fresh settings and the spring data, and it reports collisions
 * back through OnCollided. It stays disabled during editing, is enabled on entering play, and
 * RestoreToEdit disables it again. Each collision plays the preloaded enter sound when the bounce
 * height is positive and triggers the action animation.
 */
using Script.Config.ConfigData;
using Script.Interfaces;
using Script.Manager.Config;
using Script.Manager.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Object.ObjectData;
using Script.Module.Object.ObjectData;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class SuperSpring : CollidableObject, IRestorable, IPanelEditableObject
    {
        private PhysicsItemSpring _physicsItemSpring;
        public SuperSpring(SuperSpringData objectData)
            : base(objectData)
        {

        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            // The component supplies the box collider used here, which is why NeedCreateCollider
            // returns false.
            _physicsItemSpring = _container.gameObject.AddComponent<PhysicsItemSpring>();
            _physicsItemSpring.physicsSpringSettings = ScriptableObject.CreateInstance<PhysicsSpringSettings>();
            _physicsItemSpring.SetSuperSpringData(_objectData as SuperSpringData);
            _physicsItemSpring.onCollided = OnCollided;
            InitCollider(_physicsItemSpring.boxCollider);
            _physicsItemSpring.enabled = false;
            // Loads the enter sound ahead of time so OnCollided can play it.
            Script.Manager.GameAudio.AudioManager.GetInstance().LoadBlockEffect(_objectData.SrcId, BlockAudioEvent.Enter);
        }
        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemSpring.enabled = true;
        }
        public void RestoreToEdit()
        {
            _physicsItemSpring.enabled = false;
        }
        public IPanelEditableData GetEditData()
        {
            return _objectData as SuperSpringData;
        }
        public void EditComplete(IPanelEditableData panelEditableData)
        {

        }
        private void OnCollided()
        {
            // With a bounce height of zero or less, the spring still animates but plays no sound.
            if ((_objectData as SuperSpringData).bounceHeight > 0f)
            {
                Script.Manager.GameAudio.AudioManager.GetInstance().PlayBlockEffect(_objectData.SrcId, BlockAudioEvent.Enter);
            }
            SetAnimatorState("action");
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }
        public void RestoreToPlay()
        {

        }
    }
}
