/*
 * Loads a particle effect prefab from a bundle path, instantiates it, and plays or stops the
 * ParticleSystems found on its root and children. Loading goes through BundleLoader. LoadEffect
 * starts it, and LoadCallback instantiates the object, applies any position set earlier, gathers
 * the particle systems and leaves them stopped. Until that callback has filled the list, Play and
 * Stop do nothing and SetPosition only records the position.
 */
using System.Collections.Generic;
using UgcCore.Interfaces;
using UgcCore.Loader;
using UnityEngine;

namespace UgcCore.Effects
{
    public class EffectEntity
    {
        private EffectEntityData _effectData;

        private Transform _effectObject;

        private List<ParticleSystem> _effectList;

        private bool _isLoading;
        
        private bool _isLooping;

        private Vector3 _position;

        public bool IsPlaying { get; private set; }

        public EffectEntity(EffectEntityData effectData, bool loadImmediately = true)
        {
            this._effectData = effectData;
            if (loadImmediately) LoadEffect();
        }

        /// <summary>
        /// Truth test is only a null check on the reference.
        /// </summary>
        public static implicit operator bool(EffectEntity effectEntity)
        {
            return effectEntity != null;
        }

        public void LoadEffect()
        {
            // Skips loading when the systems are already gathered, when there is no data, or while
            // a load is in progress.
            if (_effectList != null) return;
            if (_effectData == null) return;
            if (_isLoading) return;
            var bundleLoader = new BundleLoader(_effectData.GetSourcePath(),LoadCallback);
            bundleLoader.Load();
            _isLoading = true;
        }

        private void LoadCallback(ILoader loader)
        {
            _isLoading = false;
            var loadedResource = loader.GetLoadedResource() as GameObject;
            // A failed or non-GameObject load leaves no instance, so Play and Stop stay no-ops.
            if (loadedResource == null) return;
            _effectObject = Object.Instantiate(loadedResource).transform;
            _effectObject.localPosition = Vector3.zero;
            _effectObject.name = _effectData.SourceName;
            SetPosition();
            ParseParticle();
            Stop();
        }

        /// <summary>
        /// Moves the effect to the origin and stops it while keeping the instance.
        /// </summary>
        public void Store()
        {
            SetPosition(Vector3.zero);
            Stop();
        }

        private void ParseParticle()
        {
            ParticleSystem[] ps = _effectObject.GetComponents<ParticleSystem>();
            _effectList = new List<ParticleSystem>(ps);
            ParticleSystem[] psChild = _effectObject.GetComponentsInChildren<ParticleSystem>();
            _effectList.AddRange(psChild);
        }

        public void Play()
        {
            if (_effectList == null) return;
            foreach (var particleSystem in _effectList)
            {
                particleSystem.Play();
                if (particleSystem.main.loop)
                {
                    _isLooping = true;
                }
            }
        }

        private void CheckStop(float time)
        {
            foreach (var particleSystem in _effectList)
            {
                if (!particleSystem.isStopped) return;
            }

            Stop();
        }

        public void Stop()
        {
            if (_effectList == null) return;
            foreach (var particleSystem in _effectList)
            {
                particleSystem.Stop();
            }
        }

        public Transform GetEffectObject()
        {
            return _effectObject != null ? _effectObject : null;
        }

        /// <summary>
        /// Records the position so it still applies if the object is created later, then sets it as
        /// the local position if the object exists.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
            _position = position;
            SetPosition();
        }

        private void SetPosition()
        {
            if (_effectObject)
            {
                _effectObject.localPosition = _position;
            }
        }

        /// <summary>
        /// Stops and destroys the instance at once. The list is emptied but not nulled, so a later
        /// LoadEffect returns without reloading.
        /// </summary>
        public void Destroy()
        {
            Stop();
            _effectList?.Clear();
            if(_effectObject) Object.DestroyImmediate(_effectObject.gameObject);
        }
    }
}
