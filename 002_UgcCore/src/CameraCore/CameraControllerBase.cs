/*
 * Base for camera controllers. Init receives the GameCamera, stores it with its transform and then
 * calls OnInited for subclass setup. The base keeps the follow target and pause flag that
 * subclasses read, and its virtual members give do-nothing or zero defaults.
 */
using UnityEngine;
using UgcCore.Interfaces;

namespace UgcCore.CameraCore
{
    public abstract class CameraControllerBase : MonoBehaviour
    {
        protected GameCamera _gameCamera;

        protected IMove _followObject;
        protected Transform _camera;
        protected bool _isPause;

        public abstract bool IsCameraMoving();

        /// <summary>
        /// Must run before any follow call, since subclasses read _camera and _gameCamera from
        /// OnInited onward.
        /// </summary>
        internal void Init(GameCamera gameCamera)
        {
            _gameCamera = gameCamera;
            _camera = _gameCamera.GetCamera().transform;

            OnInited();
        }

        protected virtual void OnInited()
        {
        }

        public virtual void RefLineVisible()
        {
        }

        public virtual Vector2 GetSpeed()
        {
            return Vector2.zero;
        }

        public virtual float GetLeftViewLine()
        {
            return 0;
        }

        public virtual void StartFollow(IMove coreObject)
        {
            _followObject = coreObject;
        }

        public virtual void StopFollow()
        {
            _followObject = null;
        }

        public virtual void Pause()
        {
            _isPause = true;
        }

        public virtual void Resume()
        {
            _isPause = false;
        }
    }
}
