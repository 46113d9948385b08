/*
 * Orthographic variant of GameCameraBase that pins camera depth at z = -10. The constructor writes
 * that depth into the shared config before InitCamera reads it, and every SetPosition path
 * replaces z with it.
 */
using UnityEngine;
#pragma warning disable CS1591


namespace UgcCore.CameraCore
{
    internal sealed class GameCamera2D : GameCameraBase
    {
        private const int Z_POS = -10;

        public GameCamera2D(Camera camera, GameCameraConfig cameraConfig) : base(camera, cameraConfig)
        {
            camera.orthographic = true;
            Config.PositionZ = Z_POS;
            
            InitCamera();
        }

        public override void SetPosition(Vector3 vector3)
        {
            var value = vector3;
            value.z = Z_POS;
            base.SetPosition(value);
        }

        /// <summary>
        /// Keeps the requested z rotation; only position depth is pinned to Z_POS.
        /// </summary>
        public override void SetRotation(Vector3 vector3)
        {
            base.SetRotation(vector3);
        }

        public void SetPosition(Vector2 vector2)
        {
            var vector3 = new Vector3(vector2.x, vector2.y, Z_POS);

            base.SetPosition(vector3);
        }

        public void SetRotation(Vector2 vector2)
        {
            // The Vector2 overload uses the pair as x and y angles and always sets the z rotation
            // to 0.
            var vector3 = new Vector3(vector2.x, vector2.y, 0f);

            base.SetRotation(vector3);
        }
    }
}
