/*
 * Adds Animator control to an object. The Animator is looked up on the content each time it is
 * loaded, and the state helpers do nothing until one is found.
 */
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Layer;
using UgcCore.ObjectCore.Renderer;
using UnityEngine;

namespace UgcCore.ObjectCore.Logic
{
    public abstract class CommonObject : CoreObject
    {
        protected Animator _animator;
        protected int _actionState;

        protected CommonObject(CoreObjectData objectData) : base(objectData)
        {
        }

        protected override void ContentUpdated()
        {
            base.ContentUpdated();

            _animator = _content.GetComponent<Animator>();
        }

        protected virtual void SetAnimatorState(int state)
        {
            // _actionState starts at 0, so asking for state 0 before any other state is set never
            // touches the Animator; a repeated value is skipped as well.
            if (!_animator || _actionState == state)
                return;

            _animator.SetInteger("action", state);
            _actionState = state;
        }

        protected virtual void SetAnimatorState(string triggerName)
        {
            if (!_animator)
                return;

            _animator.SetTrigger(triggerName);
        }

        protected virtual void EnableAnimator(bool enabled=true)
        {
            if (_animator)
            {
                _animator.enabled = enabled;
            }
        }

        /// <summary>
        /// Every object of this kind uses grid layer 0.
        /// </summary>
        public override int GetLayerIndex()
        {
            return 0;
        }

        public override void Destroy()
        {
            base.Destroy();
            EnableAnimator(false);
        }
    }
}
