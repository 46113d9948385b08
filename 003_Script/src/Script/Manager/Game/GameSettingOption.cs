
namespace Script.Manager.Game
{
    /// <summary>
    /// 游戏设置选项
    /// </summary>
    public static class GameSettingOption
    {
        /// <summary>
        /// 帧率选项
        /// </summary>
        public const string FrameRate = "FrameRate"; 
        /// <summary>
        /// 垂直同步选项
        /// </summary>
        public const string VSync = "VSync"; 
        /// <summary>
        /// 窗口模式选项
        /// </summary>
        public const string WindowMode = "WindowMode"; 
        /// <summary>
        /// 音频选项
        /// </summary>
        public const string SoundVolume = "SoundVolume"; 
        /// <summary>
        /// 音效选项
        /// </summary>
        public const string SoundEffectVolume = "SoundEffectVolume"; 
        /// <summary>
        /// 游戏分辨率选项
        /// </summary>
        public const string Resolution = "Resolution"; 
        /// <summary>
        /// 游戏渲染质量
        /// </summary>
        public const string VisualQuality = "VisualQuality";   
    }
}
