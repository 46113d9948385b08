/*
 * Source kinds with explicit int values 1, 4 and 5; the values 2 and 3 have no name.
 */
namespace Script.Manager.Config.ConfigData
{
    public enum CustomEditSourceType:int
    {
        Photo = 1,      // 照片
        Audio = 4,      // 音频
        Album = 5,      // 相册
    }
}
