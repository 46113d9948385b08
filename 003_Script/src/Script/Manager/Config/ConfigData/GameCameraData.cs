/*
 * Camera settings held as plain fields with no logic: zoom sizes and levels, clipping distances,
 * guide-line offsets and colors, plus K and KDown. The initializers are defaults that serialized
 * data can replace.
 */
using UnityEngine;

namespace Script.Manager.Config.ConfigData
{
    public class GameCameraData : ConfigObject
    {
        /// <summary>
        ///  摄像机缩放的大小列表
        /// </summary>
        public float[] ZoomSizeList;
        /// <summary>
        ///  当前默认缩放等级
        /// </summary>
        public int CurrentLevel = 5;
        /// <summary>
        /// 摄像机镜头近面的距离
        /// </summary>
        public float ClippingPlaneNear = .3f;
        /// <summary>
        /// 摄像机镜头远面的距离
        /// </summary>
        public float ClippingPlaneFar = 500f;
        /// <summary>
        /// 运行时的缩放等级
        /// </summary>
        public int PlayZoomLevel = 5;
        /// <summary>
        /// 死亡墙左方辅助线偏移
        /// </summary>
        public float LeftViewLineOffset = 0.3f;
        /// <summary>
        /// 内部水平视窗线百分比
        /// </summary>
        public float[] ScreenViewLinePercent = new float[]{0.2f,0.4f,0.6f,0.8f};
        /// <summary>
        /// 死亡墙与屏幕左边的位置偏移
        /// </summary>
        [Header("死亡墙与屏幕左边的位置偏移")]
        public float KillWallOffset = 6.5f;
        /// <summary>
        /// The green and red shades are given as normalized RGB components, and this Color
        /// constructor leaves alpha at 1.
        /// </summary>
        public Color LeftLineColor = Color.yellow;
        public Color InnerHLineColor = new Color(0, 1f,0.43529412f);
        public Color OutterHLineColor = new Color(0.98039216f, 0.078431375f, 0);
        public float K = 1;
        public float KDown = 1;
    }
}
