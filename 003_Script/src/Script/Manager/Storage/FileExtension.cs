using ICSharpCode.SharpZipLib.Zip;

namespace Script.Manager.Storage
{
    /// <summary>
    /// 文件后缀名
    /// </summary>
    public static class FileExtension
    {
        /// <summary>
        /// 音频文件后缀
        /// </summary>
        public const string AUDIO = ".ula";
        /// <summary>
        /// 图片文件后缀
        /// </summary>
        public const string IMAGE = ".ult";
        /// <summary>
        /// 关卡数据文件后缀
        /// </summary>
        public const string LEVEL_DATA = ".uld";
        /// <summary>
        /// 关卡详情文件后缀
        /// </summary>
        public const string LEVEL_INFO = ".uli";
        /// <summary>
        /// 关卡编辑器数据文件后缀
        /// </summary>
        public const string LEVEL_EDIT_INFO = ".ule";
        /// <summary>
        /// 关卡玩家数据文件后缀
        /// </summary>
        public const string LEVEL_PLAYER_INFO = ".ulp";
        /// <summary>
        /// 关卡自定义方块文件后缀
        /// </summary>
        public const string LEVEL_CUSTOM_BLOCK = ".ulc";
        /// <summary>
        /// 文件编辑临时文件后缀名
        /// </summary>
        public const string LEVEL_TEMP = ".tmp";
        /// <summary>
        /// 音频详情文件后缀
        /// </summary>
        public const string AUDIO_INFO = ".info";
        /// <summary>
        /// 玩家商店封面图片后缀
        /// </summary>
        public const string PLAYER_SHOP_THUMB = ".playershopthumb";
        /// <summary>
        /// 玩家商店列表封面图片后缀
        /// </summary>
        public const string PLAYER_SHOP_LIB_THUMB = ".playershoplibthumb";
        /// <summary>
        /// 远程关卡封面图片后缀
        /// </summary>
        public const string REMOTE_LEVEL_THUMB = ".remotelevelthumb";
        /// <summary>
        /// PNG图片格式后缀
        /// </summary>
        public const string PNG = ".png";
        /// <summary>
        /// JPG图片格式后缀
        /// </summary>
        public const string JPG = ".jpg";

    }

    /// <summary>
    /// Base names for local save files. Renaming one makes data already written under the old name
    /// unreachable.
    /// </summary>
    public static class LocalStorageFileName
    {
        /// <summary>
        /// 关卡编辑数据文件名
        /// </summary>
        public const string EditSourceFile = "edit_source_file";
        /// <summary>
        /// 设置数据文件名
        /// </summary>
        public const string SettingFile = "setting_user_data"; 
        /// <summary>
        /// 历险关卡文件名
        /// </summary>
        public const string AdventureLevelFile = "adventure_level_user_data";
        /// <summary>
        /// 关卡编辑分组积木文件
        /// </summary>
        public const string GroupBlockDataFile = "group_block_data";
        /// <summary>
        /// 关卡编辑器收藏数据
        /// </summary>
        public const string FavoritesDataFile = "favorites_data";
        /// <summary>
        /// 关卡编辑器热键自定义ABCD数据
        /// </summary>
        public const string HotKeyDataFile = "hot_key_data";
        /// <summary>
        /// 玩家商店文件
        /// </summary>
        public const string PlayerShopFile = "player_shop_data";
        /// <summary>
        /// 一次性提示文件
        /// </summary>
        public const string UsedOneTimeFile = "used_one_time_data";
        /// <summary>
        /// 玩家操控数据文件
        /// </summary>
        public const string PlayerControlFile = "player_control_data";
        /// <summary>
        /// 自定义图片的状态信息文件
        /// </summary>
        public const string CustomImageFile = "custom_image_data";
        /// <summary>
        /// Alongside CustomImageFile, a separate file for custom images keyed per level.
        /// </summary>
        public const string CustomImageLevelManagerFile = "custom_image_level_manager_data";
        /// <summary>
        /// Holds state for custom backgrounds, kept apart from the custom image files.
        /// </summary>
        public const string CustomBackgroundFile = "custom_background_data";
        /// <summary>
        /// 消息 是否已读 数据文件
        /// </summary>
        public const string NoticeMessageReadData = "notice_message_read_data";
    }
}
