/*
 * Selects orthographic (Camera2D) or perspective (Camera3D) camera setup.
 */
#pragma warning disable CS1591 
namespace UgcCore.Define
{
    public enum GameCameraType
    {
        Camera2D,
        Camera3D
    }
}
