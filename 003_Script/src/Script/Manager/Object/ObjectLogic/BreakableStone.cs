/*
 * Turns a collidable edit object into a stone that breaks during play. When content loads, it
 * attaches a PhysicsItemBreakableStone component, sizes that component's box collider from the
 * object data and subscribes to its destruct event. On destruct, the block's Enter audio plays,
 * the mesh is hidden and a child particle effect plays. The physics component is disabled in edit
 * state and enabled and reset on entering play. The restore methods bring the mesh and component
 * back to their starting look.
 */
using Script.Config;
using Script.Interfaces;
using Script.Manager.GameAudio;
using Script.Manager.Object.ObjectData;
using UnityEngine;
using ConfigData = Script.Config.ConfigData;

namespace Script.Manager.Object.ObjectLogic
{
    public class BreakableStone : CollidableObject, IRestorable, IReviveRestore
    {
        private PhysicsItemBreakableStone _physicsItemBreakableStone;
        private ParticleSystem _brokenEffect;

        public BreakableStone(CollidableObjectData data) : base(data)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();

            // The physics component supplies the collider, which is why NeedCreateCollider returns
            // false; InitCollider copies ColliderSize and ColliderCenter onto its boxCollider.
            _physicsItemBreakableStone = _container.gameObject.AddComponent<PhysicsItemBreakableStone>();
            InitCollider(_physicsItemBreakableStone.boxCollider);
            _physicsItemBreakableStone.onDestruct += OnDestruct;

            _brokenEffect = _content.transform.GetComponentInChildren<ParticleSystem>();
            // Starts disabled so nothing can break before EnterPlayState switches it on.
            _physicsItemBreakableStone.enabled = false;

            // Preloads the same audio event that OnDestruct plays, keyed by the object's SrcId.
            AudioManager.GetInstance().LoadBlockEffect(_collidableObjectData.SrcId, ConfigData.BlockAudioEvent.Enter);

            // Settings are applied only when that config exists; otherwise the component keeps its
            // own values.
            if (GetConfigData<PhysicsBreakableStoneSettings>() != null)
                _physicsItemBreakableStone.SetSettings(GetConfigData<PhysicsBreakableStoneSettings>());
        }

        private void OnDestruct()
        {
            AudioManager.GetInstance().PlayBlockEffect(_collidableObjectData.SrcId, ConfigData.BlockAudioEvent.Enter);
            ContentSkinVisible(false);
            if (_brokenEffect)
            {
                _brokenEffect.Play();
            }
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemBreakableStone.enabled = false;
            _physicsItemBreakableStone.Reset();
            if (_brokenEffect)
            {
                _brokenEffect.Stop();
            }
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemBreakableStone.enabled = true;
            _physicsItemBreakableStone.Reset();
            if (_brokenEffect)
            {
                _brokenEffect.Stop();
            }
        }

        public void RestoreToEdit()
        {
            ContentSkinVisible(true);
            _physicsItemBreakableStone.enabled = false;
            _physicsItemBreakableStone.Reset();
        }

        protected virtual void ContentSkinVisible(bool visible)
        {
            var meshRenderer = _content.GetComponent<MeshRenderer>();
            if (meshRenderer)
                meshRenderer.enabled = visible;
        }

        public void RestoreToPlay()
        {
            ContentSkinVisible(true);
            // Returns early if ContentUpdated has not yet created the component.
            if (!_physicsItemBreakableStone)
                return;
            
            // Switching it off and back on runs Unity's OnDisable and OnEnable callbacks on an
            // active object before Reset.
            _physicsItemBreakableStone.enabled = false;
            _physicsItemBreakableStone.enabled = true;
            _physicsItemBreakableStone.Reset();
        }

        public int GetTriggeredFrame()
        {
            return 0;
        }
    }
}
