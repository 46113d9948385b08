/*
 * Perspective variant of GameCameraBase, in which zoom sizes from the config become field of view
 * in degrees.
 */
using UnityEngine;
#pragma warning disable CS1591


namespace UgcCore.CameraCore
{
    internal sealed class GameCamera3D : GameCameraBase
    {
        public GameCamera3D(Camera camera, GameCameraConfig cameraConfig) : base(camera, cameraConfig)
        {
            camera.orthographic = false;
            
            InitCamera();
        }
    }
}
