using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectLogic.BossBlockV2;
using Script.Manager.Storage;
using UnityEngine;
using Script.Module.Storage.UserStorage;
using Script.Interfaces;

namespace Script.Manager.Object.ObjectLogic
{
    /// <summary>
    /// An animated NPC whose animation settings are kept as JSON in its object data. A
    /// PhysicsItemAnimatorNPC component is added when content is built and is given its start
    /// position on placement. When play starts, the settings are passed to that component and the
    /// container is hidden. Restoring to edit shows the container again, and restoring to play
    /// hides it, each time resetting the animator.
    /// </summary>
    public class AnimatorNPC : CollidableObject, IRestorable
    {
        /// <summary>
        /// Typed view over the base _objectData, so writes here change the stored object data.
        /// </summary>
        private BossBlockJsonData _bossBlockJsonData
        {
            get => _objectData as BossBlockJsonData;
            set => _objectData = value;
        }
        private PhysicsItemAnimatorNPC _physicsItemAnimator;
        private AnimatorData _animatorData;

        /// <summary>
        /// Empty JSON gives default settings rather than a parse.
        /// </summary>
        public AnimatorNPC(CollidableObjectData objectData) : base(objectData)
        {
            if (!string.IsNullOrEmpty(_bossBlockJsonData.json))
            {
                _animatorData = JsonUtility.FromJson<AnimatorData>(_bossBlockJsonData.json);
            }
            else
            {
                _animatorData = new AnimatorData();
            }
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();

            _physicsItemAnimator = _content.gameObject.AddComponent<PhysicsItemAnimatorNPC>();
        }

        protected override void OnLocated()
        {
            base.OnLocated();
            // The component exists only after content is built, so placement before that skips
            // setting the start position.
            if (_physicsItemAnimator != null)
            {
                _physicsItemAnimator.SetStartPosition(_container.transform.position);
            }
        }

        /// <summary>
        /// Throws away unsaved changes by parsing the stored JSON again, falling back to defaults
        /// when that gives null.
        /// </summary>
        public void Discard()
        {
            _animatorData = JsonUtility.FromJson<AnimatorData>(_bossBlockJsonData.json);
            if (_animatorData == null)
            {
                _animatorData = new AnimatorData();
            }
        }

        /// <summary>
        /// Keeps the in-memory copy and the serialized JSON in step, so a later Discard reloads
        /// these values.
        /// </summary>
        public void SaveData(AnimatorData animatorData)
        {
            _animatorData = animatorData;
            _bossBlockJsonData.json = JsonUtility.ToJson(animatorData);
        }

        public Transform GetTransform()
        {
            return _container.transform;
        }

        /// <summary>
        /// A non-empty configJson from the config data replaces and overwrites the cached settings,
        /// so per-object saved data is used only when that config JSON is empty.
        /// </summary>
        public AnimatorData GetAnimatorData()
        {
            PhysicsBossSettings config = GetConfigData<PhysicsBossSettings>();

            if (!string.IsNullOrEmpty(config.configJson))
            {
                _animatorData = JsonUtility.FromJson<AnimatorData>(config.configJson);
            }

            return _animatorData;
        }

        protected override void EnterEditPlayState()
        {
            base.EnterEditPlayState();
            _physicsItemAnimator.Reset();
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemAnimator.SetData(GetAnimatorData());
            _container.gameObject.SetActive(false);
        }

        public void RestoreToEdit()
        {
            _container.gameObject.SetActive(true);
            _physicsItemAnimator.Reset();
        }

        public void RestoreToPlay()
        {
            _physicsItemAnimator.Reset();
            _container.gameObject.SetActive(false);
        }

    }
}
