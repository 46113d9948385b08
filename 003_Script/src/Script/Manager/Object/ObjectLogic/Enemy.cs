/*
 * Wraps a placed enemy. When content loads it adds a PhysicsItemEnemy to the container and routes
 * that component's melee and stomp death callbacks to this object's animator. The component is
 * disabled in edit state and enabled in play state. Each switch and each restore plays "idle",
 * stops a pending disappear coroutine and shows the renderers again. A stomp death plays "die" and
 * hides the renderers once that clip's length has passed, or at once when there is no animator.
 * ContentUpdated has to run before the state and restore methods, because they use
 * _physicsItemEnemy without a null check.
 */
using System.Collections;
using Script.Config;
using Script.Module.Object.ObjectData;
using Script.Interfaces;
using UnityEngine;
using Script.Manager.GameAudio;

namespace Script.Manager.Object.ObjectLogic
{
    public class Enemy : CollidableObject, IRestorable, IReviveRestore
    {
        private PhysicsItemEnemy _physicsItemEnemy;
        /// <summary>
        /// Handle of the DelayDisappear run started by OnStampToDeath, kept so ResetIdle can cancel
        /// it and a restored enemy is not hidden after it has been reset.
        /// </summary>
        private Coroutine _coroutine;

        public Enemy(EnemyData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();
            _physicsItemEnemy = _container.gameObject.AddComponent<PhysicsItemEnemy>();
            _physicsItemEnemy.Init(this);
            // The hit collider is the physics component's box collider, which is why
            // NeedCreateCollider returns false.
            InitCollider(_physicsItemEnemy.boxCollider);
            // Stays off until EnterPlayState or RestoreToPlay turns it on, so no enemy physics
            // runs while editing.
            _physicsItemEnemy.enabled = false;
            _physicsItemEnemy.onMeleeToDeath = OnMeleeToDeath;
            _physicsItemEnemy.onStampToDeath = OnStampToDeath;
            // Records the spawn position; OnLocated records it again after the object is moved.
            _physicsItemEnemy.SetOriginPosition(_container.transform.position);
            _animator = _container.gameObject.GetComponentInChildren<Animator>();
            if (_animator)
            {
                _animator.Play("idle");
            }
        }

        /// <summary>
        /// A melee death only plays "hit"; unlike a stomp it never hides the renderers.
        /// </summary>
        public void OnMeleeToDeath()
        {
            if (_animator)
            {
                _animator.Play("hit");
            }
        }

        protected override void OnLocated()
        {
            base.OnLocated();
            // Guarded because the component exists only once ContentUpdated has run.
            if (_physicsItemEnemy != null)
            {
                _physicsItemEnemy.SetOriginPosition(_container.transform.position);
            }
        }

        public void OnStampToDeath()
        {
            if (_animator)
            {
                _animator.Play("die");
                // The handle is kept so ResetIdle can stop this delayed hide if the level is
                // restored mid-animation.
                _coroutine = _gameApplication.GetCoroutineExecutor().StartCoroutine(DelayDisappear());
            }
            else
            {
                Disappear();
            }
        }

        IEnumerator DelayDisappear()
        {
            _animator.Update(0.0f); // Force animator update or will wait next frame
            // Waits the length of the layer-0 state, which after the forced update is "die"; with
            // a 1.5 s clip the renderers are hidden 1.5 s after the stomp.
            yield return new WaitForSeconds(_animator.GetCurrentAnimatorStateInfo(0).length);
            Disappear();
        }


        private void Disappear()
        {
            if (_content == null) return; //因為player在content enable的時候才會出現, player在播完死亡動畫的3 秒內按下畫面回到編輯模式直接出現報錯;
            // Renderers are disabled rather than destroyed so Appear can show the same ones again
            // on restore.
            Renderer[] renderers = _content.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = false;
            }
        }

        private void Appear()
        {
            Renderer[] renderers = _content.GetComponentsInChildren<Renderer>();
            foreach (Renderer renderer in renderers)
            {
                renderer.enabled = true;
            }
        }

        protected override bool NeedCreateCollider()
        {
            return false;
        }

        protected override void EnterEditState()
        {
            base.EnterEditState();
            _physicsItemEnemy.enabled = false;
            ResetIdle();
            _physicsItemEnemy.HandleOnEnterEditState();
        }

        protected override void EnterPlayState()
        {
            base.EnterPlayState();
            _physicsItemEnemy.enabled = true;
            ResetIdle();
            _physicsItemEnemy.HandleOnEnterPlayState();
        }

        /// <summary>
        /// Same steps as EnterEditState but without the base state change.
        /// </summary>
        public void RestoreToEdit()
        {
            _physicsItemEnemy.enabled = false;
            ResetIdle();
            _physicsItemEnemy.HandleOnEnterEditState();
        }

        public void RestoreToPlay()
        {
            _physicsItemEnemy.enabled = true;
            // Unlike EnterPlayState, the component's own RestoreToPlay runs first, before idle is
            // reset and play handling is applied.
            _physicsItemEnemy.RestoreToPlay();
            ResetIdle();
            _physicsItemEnemy.HandleOnEnterPlayState();
        }
        /// <summary>
        /// Always 0: the enemy records no trigger frame.
        /// </summary>
        public int GetTriggeredFrame() => 0;

        /// <summary>
        /// The coroutine is stopped only when an animator exists, which matches OnStampToDeath
        /// starting it only then; Appear runs either way to undo Disappear.
        /// </summary>
        private void ResetIdle()
        {
            if (_animator)
            {
                _animator.Play("idle");
                if (_coroutine != null)
                {
                    _gameApplication.GetCoroutineExecutor().StopCoroutine(_coroutine);
                }
            }
            Appear();
        }
    }
}
