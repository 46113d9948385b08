/*
 * Settings bag passed to GameApplication.InitConfig. It holds the frame rate, orientation and one
 * config section per module: camera, UI canvas, stage, grid, progress bar and resources. The
 * implicit bool conversion is only a null check, which InitConfig uses to reject a missing config.
 */
using UgcCore.CameraCore;
using UgcCore.Define;
using UgcCore.ResourcesCore;
using UgcCore.StageCore;
using UgcCore.StageCore.Gizmos.Data;
using UgcCore.StageCore.StageGizmos.Data;
using UgcCore.UICore;

namespace UgcCore.GameApplicationCore
{
    public sealed class GameApplicationConfig
    {
        public int FrameRate;
        public OrientationType Orientation;
        public GameCameraConfig GameCameraConfigData;
        public UICanvasConfig UiCanvasConfigData;
        public StageConfig StageConfigData;
        public RefGridConfig RefGridConfigData;
        public MusicPlayProgressBarConfigData MusicPlayProgressBarConfig;
        public GameResourceConfig GameResourceConfigData;

        public static implicit operator bool(GameApplicationConfig gameApplicationConfig)
        {
            return gameApplicationConfig != null;
        }
    }
}
