/*
 * Implements a pickup reward: when the player touches it during play, it plays its entry sound and
 * particles, raises GetRewardEvent with its data and then hides its meshes. A PhysicsReward on the
 * container reports the touch and is enabled only in play. During gameplay, an
 * ObjectViewController on the content turns the collider and animator off while the content is out
 * of view. The restore calls cancel any pending hide, show the meshes again and reset particles
 * and animation.
 */
using System;
using PhysicsProject.Scripts.Physics;
using Script.Interfaces;
using Script.Config.ConfigData;
using Script.Manager.GameAudio;
using Script.Manager.Object.ObjectData;
using Script.Manager.Object.ObjectRenderer;
using Script.Module.GameReward;
using UgcCore.TimerCore;
using UnityEngine;

namespace Script.Manager.Object.ObjectLogic
{
    public class Reward : CollidableObject, IRestorable
    {
        private PhysicsReward _physicsReward;

        public event Action<RewardData> GetRewardEvent;

        /// <summary>
        /// Created on the first pickup and reused afterwards, so its delay is fixed at that first
        /// creation.
        /// </summary>
        private TimerDelay _checkCompleteTimer;
        private RewardData _rewardData;
        private MeshRenderer[] _contentRender;
        protected ObjectViewController _objectViewController;

        private ParticleSystem[] _particleSystems;

        public Reward(RewardData objectData) : base(objectData)
        {
            _rewardData = objectData;
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsReward.enabled = true;
        }

        /// <summary>
        /// Attaches a visibility watcher to the content and feeds its changes into
        /// OnContentVisible.
        /// </summary>
        protected override void EnterGamePlayState()
        {
            base.EnterGamePlayState();
            _objectViewController = _content.AddComponent<ObjectViewController>();
            _objectViewController.OnVisibleEvent += OnContentVisible;
        }

        private void OnContentVisible(bool visible)
        {
            if (_collider)
            {
                _collider.enabled = visible;
            }

            if (_animator)
            {
                _animator.enabled = visible;
            }
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        /// <summary>
        /// An existing PhysicsReward on the container is reused, so repeated content loads do not
        /// add duplicates; only a newly added one gets the callback and collider setup. It stays
        /// disabled until play. The enter sound is preloaded, renderers and particles are cached,
        /// and finally the container's BoxCollider becomes _collider.
        /// </summary>
        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _physicsReward = _container.GetComponent<PhysicsReward>();
            if (_physicsReward == null)
            {
                _physicsReward = _container.gameObject.AddComponent<PhysicsReward>();
                _physicsReward.onGetReward = OnGetReward;
                InitCollider(_physicsReward.boxCollider);
            }
            _physicsReward.enabled = false;
            _particleSystems = _content.GetComponentsInChildren<ParticleSystem>();
            AudioManager.GetInstance().LoadBlockEffect(_rewardData.SrcId, BlockAudioEvent.Enter);
            _contentRender = _content.GetComponentsInChildren<MeshRenderer>();
            foreach (var eff in _particleSystems)
            {
                eff.gameObject.SetActive(true);
                eff.Play();
            }
            _collider = _container.GetComponent<BoxCollider>();
        }

        /// <summary>
        /// Disables the physics component first so the reward cannot be collected twice. For source
        /// 139 with an animator, "die" is played and the animator is updated by zero time so the
        /// state info reports that clip's length; the meshes hide 0.2 seconds after it ends, e.g. a
        /// 0.8 s clip hides at 1.0 s. Other rewards hide at once, and the 1 second timer hides them
        /// again.
        /// </summary>
        public void OnGetReward(PhysicsReward physicsRewardItem)
        {
            AudioManager.GetInstance().PlayBlockEffect(_rewardData.SrcId,BlockAudioEvent.Enter);
            physicsRewardItem.enabled = false;
            foreach (var eff in _particleSystems)
            {
                eff.gameObject.SetActive(true);
                eff.Play();
            }
            GetRewardEvent?.Invoke(_rewardData);
            if (_rewardData.SrcId == 139)
            {
                if (_animator != null)
                {
                    _animator.Play("die");
                    _animator.Update(0);
                    if (_checkCompleteTimer == null)
                    {
                        _checkCompleteTimer = new TimerDelay(_animator.GetCurrentAnimatorStateInfo(0).length + 0.2f, OnGetRewardComplete);
                    }
                    _checkCompleteTimer.Start();
                }
            }
            else
            {
                if (_checkCompleteTimer == null)
                {
                    _checkCompleteTimer = new TimerDelay(1, OnGetRewardComplete);
                }
                _checkCompleteTimer.Start();
                ContentVisible(false);
            }
        }

        void OnGetRewardComplete()
        {
            ContentVisible(false);
        }


        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsReward.enabled = false;
            _physicsReward.gameObject.SetActive(true);
            _checkCompleteTimer?.Stop();
        }

        public override void Destroy()
        {
            base.Destroy();
            GetRewardEvent = null;
            if (_objectViewController)
            {
                _objectViewController.OnVisibleEvent -= OnContentVisible;
            }
        }

        /// <summary>
        /// Stopping the timer first keeps a pending OnGetRewardComplete from hiding the restored
        /// meshes.
        /// </summary>
        public void RestoreToEdit()
        {
            _checkCompleteTimer?.Stop();
            Visible = true;
            ContentVisible(true);
            _physicsReward.enabled = false;
            PrepareEffect();
        }

        /// <summary>
        /// Null renderers are skipped.
        /// </summary>
        protected virtual void ContentVisible(bool visible)
        {
            foreach (var render in _contentRender)
            {
                if (render)
                {
                    render.enabled = visible;
                }
            }
        }

        /// <summary>
        /// Returns source 139's animator to "idle" and deactivates every particle object; the next
        /// pickup reactivates and plays them.
        /// </summary>
        void PrepareEffect()
        {
            if (_rewardData.SrcId == 139)
            {
                if (_animator != null)
                {
                    _animator.Play("idle");
                }
            }

            foreach (var eff in _particleSystems)
            {
                eff.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Also resets the physics component through its own RestoreToPlay after enabling it.
        /// </summary>
        public void RestoreToPlay()
        {
            _checkCompleteTimer?.Stop();
            Visible = true;
            ContentVisible(true);
            _physicsReward.enabled = true;
            _physicsReward.RestoreToPlay();
            PrepareEffect();
        }

        /// <summary>
        /// The reward id that RewardModule reports as special cannot be grouped or copied; all
        /// other rewards allow both.
        /// </summary>
        public override bool CanGroup()
        {
            var specialRewardId = _gameManager.GetModule<RewardModule>().GetSpecialRewardId();
            if (specialRewardId == _rewardData.SrcId)
            {
                return false;
            }

            return true;
        }

        public override bool CanCopy()
        {
            var specialRewardId = _gameManager.GetModule<RewardModule>().GetSpecialRewardId();
            if (specialRewardId == _rewardData.SrcId)
            {
                return false;
            }

            return true;
        }
    }
}
