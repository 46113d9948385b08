/*
 * Applies a GameCameraConfig to a Unity Camera. It checks the clipping planes, sets near and far,
 * caches position and rotation from the config, and applies the configured zoom level. A 1-based
 * zoom level becomes an orthographic size or a field of view. Subclass constructors must set
 * Camera.orthographic before calling InitCamera, because SetViewSize branches on it.
 */
using UgcCore.ExceptionCore;
using UnityEngine;
#pragma warning disable CS1591


namespace UgcCore.CameraCore
{
    internal abstract class GameCameraBase
    {
        public int ViewLevel { get; private set; }

        private readonly Camera _camera;
        private Vector3 _position;
        private Vector3 _rotation;

        protected readonly GameCameraConfig Config;

        protected GameCameraBase(Camera camera, GameCameraConfig cameraConfig)
        {
            _camera = camera;
            Config = cameraConfig;
        }

        protected void InitCamera()
        {
            if (Config.ClippingPlaneFar <= Config.ClippingPlaneNear)
            {
                // Equal near and far values are rejected too, e.g. both at 10.
                throw new CoreException("camera far clipping plane can not less than near!");
            }

            _camera.nearClipPlane = Config.ClippingPlaneNear;
            _camera.farClipPlane = Config.ClippingPlaneFar;

            _position = new Vector3(Config.PositionX, Config.PositionY, Config.PositionZ);
            _rotation = new Vector3(Config.RotationX, Config.RotationY, Config.RotationZ);

            SetViewLevel(Config.CurrentLevel);
            RefreshTransform();
        }

        public void SetViewLevel(int level)
        {
            ViewLevel = level;

            // Example: ZoomSizeList {3, 5, 8} gives 3 for levels 0 and 1, and 8 for level 5.
            // ViewLevel keeps the unclamped value.
            var size = Config.ZoomSizeList[Mathf.Clamp(level - 1, 0, Config.ZoomSizeList.Length - 1)];

            SetViewSize(size);
        }

        public void SetViewSize(float viewSize)
        {
            if (_camera.orthographic)
            {
                _camera.orthographicSize = viewSize;
            }
            else
            {
                _camera.fieldOfView = viewSize;
            }
        }

        public float GetViewSize()
        {
            return _camera.orthographic ? _camera.orthographicSize : _camera.fieldOfView;
        }

        public virtual Vector3 GetPosition()
        {
            // Returns the cached value; GameCamera moves the transform directly, so this can
            // differ from the camera's actual position.
            return _position;
        }

        public virtual void SetPosition(Vector3 vector3)
        {
            _position = vector3;

            RefreshPosition();
        }

        public virtual void SetRotation(Vector3 vector3)
        {
            _rotation = vector3;

            RefreshRotaion();
        }

        protected void RefreshTransform()
        {
            RefreshRotaion();
            RefreshPosition();
        }

        protected void RefreshPosition()
        {
            _camera.transform.localPosition = _position;
        }

        protected  void RefreshRotaion()
        {
            _camera.transform.localRotation = Quaternion.Euler(_rotation);
        }
    }
}
