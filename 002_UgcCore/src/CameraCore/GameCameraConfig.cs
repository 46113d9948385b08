/*
 * Settings that GameCamera and GameCameraBase read when the camera is built.
 */
using UgcCore.GameApplicationCore;
using UnityEngine;
#pragma warning disable CS1591


namespace UgcCore.CameraCore
{
    public sealed class GameCameraConfig:GameApplicationModuleData
    {
        public float ClippingPlaneNear = 0.3f;
        public float ClippingPlaneFar = 10;
        public int CurrentLevel = 5;
        /// <summary>
        /// Default 0 equals GameCameraType.Camera2D, giving an orthographic camera.
        /// </summary>
        public int Type = 0;
        public float PositionX;
        public float PositionY;
        public float PositionZ;
        public float RotationX;
        public float RotationY;
        public float RotationZ;
        /// <summary>
        /// Must be set and non-empty before the camera is built, since Size and SetViewLevel index
        /// into it.
        /// </summary>
        public float[] ZoomSizeList;
        public float LeftViewLineOffset = 6.5f;
        public float[] ScreenViewLinePercent = new[] {0.2f, 0.4f, 0.6f, 0.8f};
        
        public Color LeftLineColor = Color.yellow;
        public Color InnerHLineColor = new Color(0, 1f, 0.43529412f);
        public Color OutterHLineColor = new Color(0.98039216f, 0.078431375f, 0);
        
        public float K = 1f;
        public float KDown = 1f;

        /// <summary>
        /// Same 1-based clamped lookup as SetViewLevel, e.g. CurrentLevel 5 with three sizes
        /// returns the last one.
        /// </summary>
        public float Size => ZoomSizeList[Mathf.Clamp(CurrentLevel - 1, 0, ZoomSizeList.Length - 1)];
    }
}
