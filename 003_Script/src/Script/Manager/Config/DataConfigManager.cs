/*
 * Loads the game's configuration assets from one asset bundle once the game finishes loading,
 * caches each in a field of a singleton manager, and hands them out through getters. After
 * loading, it assembles a GameApplicationConfig from the camera, stage, UI and resource assets,
 * the screen resolution and local storage paths. GameConfigData is a static helper that builds
 * file paths under Unity's persistent data folder. It also builds server addresses from a
 * GameConfigInfo, which starts with built-in defaults and can be replaced from JSON at run time.
 */
using System.IO;
using Script.Manager.Config.ConfigData;
using Script.Manager.Level;
using Script.Module.Resource;
using UgcCore.CameraCore;
using UgcCore.Define;
using UgcCore.GameApplicationCore;
using UgcCore.ResourcesCore;
using UgcCore.StageCore;
using UgcCore.StageCore.Gizmos.Data;
using UgcCore.StageCore.StageGizmos.Data;
using UgcCore.UICore;
using UnityEngine;

namespace Script.Manager.Config
{
    using Manager.Config;
    using Script.Config.ConfigData;
    using System;
    using System.Collections.Generic;
    using UI;    /// <summary>
                 /// 游戏配置数据类
                 /// </summary>
    public class DataConfigManager : ManagerBase
    {
        /// <summary>
        /// Created eagerly with the class; the private constructor leaves GetInstance as the only
        /// way to reach it.
        /// </summary>
        private static readonly DataConfigManager _instance = new DataConfigManager();

        /// <summary>
        /// 资源配置数据
        /// </summary>
        private ResourcesConfigData _resourcesConfigData;

        /// <summary>
        /// Supplies the default player configs and the stage, grid and progress bar settings that
        /// are copied into the application config.
        /// </summary>
        private StageConfigData _stageConfigData;


        /// <summary>
        /// Read only by CreateApplicationData, which copies its values into a GameCameraConfig.
        /// </summary>
        private GameCameraData _cameraData;

        /// <summary>
        /// Kept open after loading because GetPlayerData and GetConfigData load further assets from
        /// it on demand.
        /// </summary>
        private AssetBundle _configAssetBundle;

        /// <summary>
        /// 游戏Application核心数据配置
        /// </summary>
        private GameApplicationConfig _applicationConfig;


        private DeathTackConfigData _deathTackConfigData;

        private BackgroundUIConfigData _backgroundConfigData;
        private AdventureLevelConfigData _adventureLevelCongigData;
        private AnimationConfigData _animationConfigData;

        private AudioConfigData _audioConfigData;

        private PageConfigData _pageConfigData;
        private UIConfigData _uiConfigData;
        private MusicCopyrightConfigData _musicCopyrightConfigData;
        private CustomModelListConfigData _customModelListConfigData;
        private CustomSkinCompressCoefficientData _coefficientData;
        private NicknameConfigData _nicknameData;
        private AdConfigData _adConfigData;


        /// <summary>
        /// 本地配置数据路径
        /// </summary>
        private const string LocalConfigDataPath = "Assets/res/data/";



        public static DataConfigManager GetInstance()
        {
            return _instance;
        }

        private DataConfigManager()
        {
        }

        /// <summary>
        /// Every getter below returns null until this has run, since the fields are filled only by
        /// LoadConfigData.
        /// </summary>
        protected override void OnGameLoaded()
        {
            base.OnGameLoaded();
            LoadConfigData();
        }

        /// <summary>
        /// 加载配置数据
        /// </summary>
        private void LoadConfigData()
        {
            // Resolves to config_data under storage/data in the persistent data folder.
            // LoadFromFile opens it synchronously and returns null if the file can't be read, in
            // which case every LoadAsset call below fails.
            _configAssetBundle = AssetBundle.LoadFromFile(GameConfigData.GetConfigDataRootPath("config_data"));

            // Each asset is fetched by its fixed name in the bundle; LoadAsset returns null when a
            // name is absent or the asset is not of the requested type.
            _resourcesConfigData = _configAssetBundle.LoadAsset<ResourcesConfigData>("resource_list_data");
            _uiConfigData = _configAssetBundle.LoadAsset<UIConfigData>("ui_list_data");
            _stageConfigData = _configAssetBundle.LoadAsset<StageConfigData>("stage_data");
            _cameraData = _configAssetBundle.LoadAsset<GameCameraData>("camera_data");
            _deathTackConfigData = _configAssetBundle.LoadAsset<DeathTackConfigData>("death_tack_list_data");
            _backgroundConfigData = _configAssetBundle.LoadAsset<BackgroundUIConfigData>("background_ui_list_data");
            _adventureLevelCongigData = _configAssetBundle.LoadAsset<AdventureLevelConfigData>("adventure_level_list_data");
            _animationConfigData = _configAssetBundle.LoadAsset<AnimationConfigData>("animation_data");
            _audioConfigData = _configAssetBundle.LoadAsset<AudioConfigData>("audio_data");
            _pageConfigData = _configAssetBundle.LoadAsset<PageConfigData>("page_data");
            _musicCopyrightConfigData = _configAssetBundle.LoadAsset<MusicCopyrightConfigData>("music_copyright_data");
            _customModelListConfigData = _configAssetBundle.LoadAsset<CustomModelListConfigData>("custom_model_list_data");
            _coefficientData = _configAssetBundle.LoadAsset<CustomSkinCompressCoefficientData>("custom_skin_compress_coefficient_data");
            _nicknameData = _configAssetBundle.LoadAsset<NicknameConfigData>("nickname_data");
            _adConfigData = _configAssetBundle.LoadAsset<AdConfigData>("ad_data");
            // Must follow the loads above, because it reads the camera, stage, UI and resource
            // assets loaded here.
            CreateApplicationData();
        }

        /// <summary>
        /// Each getter hands back the cached asset as loaded, or null before the game has loaded.
        /// </summary>
        public CustomModelListConfigData GetCustomModelListConfigData()
        {
            return _customModelListConfigData;
        }

        public PageConfigData GetPageConfigData()
        {
            return _pageConfigData;
        }

        public MusicCopyrightConfigData GetMusicCopyrightConfigData()
        {
            return _musicCopyrightConfigData;
        }

        public AdventureLevelConfigData GetAdventureLevelConfigData()
        {
            return _adventureLevelCongigData;
        }

        public BackgroundUIConfigData GetBackgroundUIData()
        {
            return _backgroundConfigData;
        }

        /// <summary>
        /// 获取资源配置数据
        /// </summary>
        /// <returns></returns>
        public ResourcesConfigData GetResourcesConfigData()
        {
            return _resourcesConfigData;
        }
        public UIConfigData GetUiConfigData()
        {
            return _uiConfigData;
        }

        public AnimationConfigData GetAnimationConfigData()
        {
            return _animationConfigData;
        }

        public AudioConfigData GetAudioConfigData()
        {
            return _audioConfigData;
        }

        public CustomSkinCompressCoefficientData GetCustomSkinCompressCoefficientData()
        {
            return _coefficientData;
        }

        public NicknameConfigData GetNicknameData()
        {
            return _nicknameData;
        }

        public AdConfigData GetAdsCofigData()
        {
            return _adConfigData;
        }

        public DeathTackConfigData GetDeathTackConfigData()
        {
            return _deathTackConfigData;
        }

        /// <summary>
        /// Loads straight from the bundle on every call rather than from a cached field, so the
        /// bundle must already be open; an unknown name gives null.
        /// </summary>
        public T GetPlayerData<T>(string dataName) where T : PhysicsPlayerSettings
        {
            return _configAssetBundle.LoadAsset<T>(dataName);
        }

        /// <summary>
        /// None maps to the first entry; any other mode uses its enum integer value as the index,
        /// so DefaultPlayerConfigs needs an element at each mode's value or the indexer throws.
        /// </summary>
        public PhysicsPlayerSettings GetDefaultPlayerData(LevelMode levelMode = LevelMode.None)
        {
            if (levelMode == LevelMode.None)
            {
                return _stageConfigData.DefaultPlayerConfigs[0];
            }
            else
            {
                return _stageConfigData.DefaultPlayerConfigs[(int) levelMode];
            }
        }

        /// <summary>
        /// Generic form of GetPlayerData for any ScriptableObject in the bundle, with the same
        /// per-call load and null on an unknown name.
        /// </summary>
        public T GetConfigData<T>(string configName) where T : ScriptableObject
        {
            return _configAssetBundle.LoadAsset<T>(configName);
        }


        /// <summary>
        /// 创建Application数据
        /// </summary>
        private void CreateApplicationData()
        {
            // Builds a fresh config each time it runs; each region below fills one section from
            // the loaded assets or from fixed values.
            _applicationConfig = new GameApplicationConfig();

            #region CameraConfigData

            GameCameraConfig cameraConfigData = new GameCameraConfig();

            cameraConfigData.CurrentLevel = _cameraData.CurrentLevel;
            cameraConfigData.ZoomSizeList = _cameraData.ZoomSizeList;
            cameraConfigData.ClippingPlaneNear = _cameraData.ClippingPlaneNear;
            cameraConfigData.ClippingPlaneFar = _cameraData.ClippingPlaneFar;
            // The camera type is set to 2D here whatever the camera asset holds.
            cameraConfigData.Type = (int)UgcCore.Define.GameCameraType.Camera2D;

            cameraConfigData.LeftViewLineOffset = _cameraData.LeftViewLineOffset;

            cameraConfigData.InnerHLineColor = _cameraData.InnerHLineColor;
            cameraConfigData.OutterHLineColor = _cameraData.OutterHLineColor;
            cameraConfigData.LeftLineColor = _cameraData.LeftLineColor;
            cameraConfigData.ScreenViewLinePercent = _cameraData.ScreenViewLinePercent;
            cameraConfigData.K = _cameraData.K;
            cameraConfigData.KDown = _cameraData.KDown;

            _applicationConfig.GameCameraConfigData = cameraConfigData;

            #endregion

            #region MusicProgressBarConfig

            _applicationConfig.MusicPlayProgressBarConfig = new MusicPlayProgressBarConfigData()
            {
                LineColor = _stageConfigData.MusicProgressBarColor,
                Width = _stageConfigData.MusicProgressBarWidth
            };

            #endregion

            #region RefGridConfigData

            _applicationConfig.RefGridConfigData = new RefGridConfig()
            {
                GridColor = _stageConfigData.RefGridColor,
                GridHeight = _stageConfigData.GridSize.x,
                GridWidth = _stageConfigData.GridSize.y,
                GroundLineColor = _stageConfigData.GroundLineColor
            };
            #endregion

            #region StageConfigData
            // Shaders come from ShaderModule rather than the stage asset; the other members map
            // stage asset fields onto StageConfig, with MaxColumn, Row and GroundLineRow renamed.
            StageConfig stageConfigData = new StageConfig()
            {
                LineShader = ShaderModule.GetLineShader(),
                FillShader = ShaderModule.GetFillShader(),
                ViewArea = _stageConfigData.ViewArea,

                ObjectSelectionColor = _stageConfigData.ObjectSelectionColor,

                DefaultColumnCount = _stageConfigData.DefaultColumnCount,
                MaxColumnCount = _stageConfigData.MaxColumn,
                DefaultGroundNumber = _stageConfigData.DefaultGroundNumber,
                RowCount = _stageConfigData.Row,
                GroundRow = _stageConfigData.GroundLineRow,

                StageLeftPad = _stageConfigData.StageLeftPad,
                StageBottomPad = _stageConfigData.StageBottomPad,
                LayerDatas = _stageConfigData.LayerDatas
            };

            _applicationConfig.StageConfigData = stageConfigData;
            #endregion

            #region UICanvasConfigData

            var uiCanvasConfig = new UICanvasConfig();

            // Five canvas layers with indices 0 to 4, from LayerBottom to LayerTop; names and
            // indices are fixed here, not read from any asset.
            uiCanvasConfig.UILayerDataList = new List<UILayerData>
                {
                    new UILayerData
                    {
                        Index = 0,
                        Name = "LayerBottom"
                    },
                    new UILayerData
                    {
                        Index = 1,
                        Name = "LayerMain"
                    },
                    new UILayerData
                    {
                        Index = 2,
                        Name = "LayerWindow"
                    },
                    new UILayerData
                    {
                        Index = 3,
                        Name = "LayerAlert"
                    },
                    new UILayerData
                    {
                        Index = 4,
                        Name = "LayerTop"
                    },
                };

            // Uses the display's current resolution rather than the game view's pixel size.
            uiCanvasConfig.CanvasSize =
                GetCanvasSize(Screen.currentResolution.width, Screen.currentResolution.height);
            _applicationConfig.UiCanvasConfigData = uiCanvasConfig;

            #endregion

            #region ResourceData

            var resourceCoreConfig = new GameResourceConfig();
            // These local roots all sit under the persistent data folder, as built by
            // GameConfigData.
            resourceCoreConfig.ImageRootPath = GameConfigData.GetImageRootPath();
            resourceCoreConfig.PackageRootPath = GameConfigData.GetPackageRootPath();
            resourceCoreConfig.StorageRootPath = GameConfigData.GetStorageRootPath();

            // Reads item lists from the UI and resource assets, so both must have loaded first.
            resourceCoreConfig.UiResourceData = _uiConfigData.GetUiResourceItemDatas();
            resourceCoreConfig.ObjectResourceData = _resourcesConfigData.GetObjectResourceItemDatas();
            resourceCoreConfig.AudioRootPath = GameConfigData.GetAudioPackgeRootPath();
            _applicationConfig.GameResourceConfigData = resourceCoreConfig;

            #endregion
        }

        /// <summary>
        /// 获取游戏显示Canvas分辨率
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        private Vector2 GetCanvasSize(int width, int height)
        {
            // Fits the screen to a 1920x1080 reference. A screen wider than 16:9 keeps height 1080
            // and scales the width; otherwise the width stays 1920 and the height is scaled, with
            // integer division. For 2560x1080 the ratio 2.37 exceeds 1.78, giving 2560x1080. An
            // exact 1280x720 is not greater, so it takes the else branch and gives 1920x1080. A
            // 1440x1080 screen gives 1920x1440.
            if ((width * 1.0f) / height > 1920 * 1.0f / 1080)
            {
                width = 1080 * width / height;
                height = 1080;
            }
            else
            {
                height = 1920 * height / width;
                width = 1920;
            }
            return new Vector2(width, height);
        }

        public Vector2 GetScreenPixelDimensions()
        {
            // Camera.main is null when no enabled camera is tagged MainCamera, so a main camera
            // must exist when this is called.
            Camera currentCamera = Camera.main;
            return new Vector2(currentCamera.pixelWidth, currentCamera.pixelHeight);
        }

        /// <summary>
        /// 获取游戏Application核心数据配置
        /// </summary>
        /// <returns></returns>
        public GameApplicationConfig GetGameApplicationConfig()
        {
            // Null until the game has loaded; a new object is built each time LoadConfigData runs.
            return _applicationConfig;
        }
    }

    /// <summary>
    /// Record of server addresses. The constructor fills built-in defaults, and GameConfigData can
    /// swap the whole object for one read from JSON.
    /// </summary>
    public class GameConfigInfo
    {
        /// <summary>
        /// 文件下载地址
        /// </summary>
        public string DownloadUrl;

        /// <summary>
        /// 文件上地址
        /// </summary>
        public string UploadUrl;

        /// <summary>
        /// 游戏服务器地址
        /// </summary>
        public string GameUrl;

        /// <summary>
        /// 游戏程序版本文件检查地址
        /// </summary>
        public string ProgramVersionCheckUrl;

        /// <summary>
        /// 游戏数据资源版本文件检查地址
        /// </summary>
        public string ResourceVersionCheckUrl;

        /// <summary>
        /// 游戏程序下载路径
        /// </summary>
        public string ProgramUrl;

        /// <summary>
        /// 游戏数据资源下载路径
        /// </summary>
        public string ResourceUrl;

        /// <summary>
        /// 游戏数据分析
        /// </summary>
        public string AnalysisUrl;
        
        /// <summary>
        /// 帮助页数据
        /// </summary>
        public string HelpUrl;

        /// <summary>
        /// 内部公告数据
        /// </summary>
        public string InternalNoticeUrl;

        /// <summary>
        /// 第三方登录数据
        /// </summary>
        public Dictionary<string, string> ThirdPartLoginUrl;

        /// <summary>
        /// 公告数据 (NetNotice)
        /// </summary>
        public string NoticeUrl;

        /// <summary>
        /// 第三方登录地址列表 (GamePlatform)
        /// </summary>
        public string ThirdPartLoginListUrl;

        /// <summary>
        /// These defaults stay in use until SetGameConfigInfo or SetConfigData supplies another
        /// instance; the login map starts with two fixed keys.
        /// </summary>
        public GameConfigInfo()
        {
            DownloadUrl = "https://s3.ap-northeast-1.amazonaws.com/";
            UploadUrl = "http://192.168.1.5:8090/demo/";

            GameUrl = "http://203.0.113.49:8090/app/";
            ProgramVersionCheckUrl = "http://files.levelsite.example/level_workshop/";
            ResourceVersionCheckUrl = "http://files.levelsite.example/level_workshop/";
            ProgramUrl = "http://files.levelsite.example/level_workshop/";
            ResourceUrl = "http://files.levelsite.example/level_workshop/";

            AnalysisUrl = "http://203.0.113.49:8090/app/";
            HelpUrl = "http://www.levelsite.example/br/web/pages/";
            InternalNoticeUrl = "http://www.levelsite.example/br/web/gameNoticeDetail?id=";
            NoticeUrl = "http://notice.example/br/web/gameNotice?type=";
            ThirdPartLoginListUrl = "http://www.game-site.example/br/web/login_url";
            ThirdPartLoginUrl = new Dictionary<string, string>
            {
                {"wx", "http://www.levelsite.example/br/web/login_tmp?type=wx"},
                {"qq", "http://www.levelsite.example/br/web/login_tmp?type=qq"}
            };
        }
    }

    /// <summary>
    /// Static, so every path and server address is shared across the game; _currentInfo holds the
    /// state that the setters replace or modify.
    /// </summary>
    public static class GameConfigData
    {
        /// <summary>
        /// 数据文件根路径
        /// </summary>
        private static string dataRoot = UnityEngine.Application.persistentDataPath;
        /// <summary>
        /// 用户数据根路径
        /// </summary>
        private const string userDataRoot = "user_data/";

        /// <summary>
        /// 数据根路径
        /// </summary>
        private const string dataStorageRoot = "storage/";

        /// <summary>
        /// 资源包根路径
        /// </summary>
        private const string packageRoot = "storage/package/";

        /// <summary>
        /// 资源图片路径
        /// </summary>
        private const string imagePath = "storage/image/";

        private const string effectPath = "storage/effect/";

        /// <summary>
        /// 内展关卡的数据跟路径
        /// </summary>
        private const string internalLevelPath = "storage/level/";

        private const string adventueLevelThumbnailPath = "storage/image/adventure/";


        /// <summary>
        /// 用户关卡根路径
        /// </summary>
        private const string levelFileRoot = "level_files";

        /// <summary>
        /// 关卡模板路径
        /// </summary>
        private const string levelTempleteRoot = "level_template";

        private const string audioEffectRoot = "storage/audio/";

        private const string buildinRoot = "storage/buildin/";

        private const string clothingRoot = "storage/clothing/";

        private const string portraitRoot = "storage/image/portrait/";

        private const string classicEmitterRoot = "storage/emitter/";

        /// <summary>
        /// Every server getter reads through this reference, so replacing it changes all later
        /// results at once.
        /// </summary>
        private static GameConfigInfo _currentInfo = new GameConfigInfo();

        public static string GetDataRootPath()
        {
            return dataRoot;
        }

        public static string GetLevelTempletePath()
        {
            return Path.Combine(dataRoot, levelTempleteRoot);
        }

        /// <summary>
        /// Gives dataRoot/user_data/relativePath; with the default empty argument, Path.Combine
        /// returns just the folder with its trailing separator.
        /// </summary>
        public static string GetUserDataPath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(dataRoot, userDataRoot), relativePath);
        }

        public static string GetBuildinPath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(dataRoot, buildinRoot), relativePath);
        }

        public static string GetClothingPath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(dataRoot, clothingRoot), relativePath);
        }

        public static string GetPortraitPath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(dataRoot, portraitRoot), relativePath);
        }

        public static string GetClassicEmitterPath(string relativePath)
        {
            return Path.Combine(Path.Combine(dataRoot, classicEmitterRoot), relativePath);
        }

        public static string GetTempFolderPath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(dataRoot, "temp/"), relativePath);
        }

        public static string GetImageCacheFolerPath(string relativePath = "")
        {
            // Built on GetTempFolderPath with no argument, giving dataRoot/temp/image.
            string temp = Path.Combine(GetTempFolderPath(), "image");
            // A leading slash makes the argument rooted, and Path.Combine would then return it
            // alone and drop the cache folder. Stripping one slash keeps it inside, so "/a.png"
            // becomes dataRoot/temp/image/a.png.
            if (relativePath.StartsWith("/"))
            {
                relativePath = relativePath.Substring(1, relativePath.Length - 1);
            }
            return Path.Combine(temp, relativePath);
        }

        public static string GetAudioCacheFolderPath(string relativePath = "")
        {
            string temp = Path.Combine(GetTempFolderPath(), "audio");
            // Same single-slash stripping as the image cache, under temp/audio.
            if (relativePath.StartsWith("/"))
            {
                relativePath = relativePath.Substring(1, relativePath.Length - 1);
            }
            return Path.Combine(temp, relativePath);
        }

        /// <summary>
        /// 获取数据文件存储跟路径
        /// </summary>
        /// <returns></returns>
        public static string GetStorageRootPath()
        {
            // Gives dataRoot/storage/; the audio package and config data roots below are built on
            // it.
            return Path.Combine(GameConfigData.dataRoot, GameConfigData.dataStorageRoot);
        }

        public static string GetInternalLevelPath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(dataRoot, internalLevelPath), relativePath);
        }

        public static string GetLevelFilePath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(dataRoot, levelFileRoot), relativePath);
        }

        public static string GetPackageRootPath()
        {
            return Path.Combine(GameConfigData.dataRoot, GameConfigData.packageRoot);
        }

        public static string GetEffectRootPath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(dataRoot, effectPath), relativePath);
        }

        public static string GetAudioEffectRootPath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(dataRoot, audioEffectRoot), relativePath);
        }

        public static string GetImageRootPath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(dataRoot, imagePath), relativePath);
        }

        public static string GetAdventueLevelThumbnailPath()
        {
            return Path.Combine(dataRoot, adventueLevelThumbnailPath);
        }

        public static string GetAudioPackgeRootPath(string relativePath = "")
        {
            // Resolves to storage/audio, the same folder as the audio effect root.
            return Path.Combine(Path.Combine(GetStorageRootPath(),"audio"), relativePath);  }

        /// <summary>
        /// LoadConfigData opens its bundle from here, passing config_data as the relative path.
        /// </summary>
        public static string GetConfigDataRootPath(string relativePath = "")
        {
            return Path.Combine(Path.Combine(GetStorageRootPath(), "data"), relativePath);
        }

        /// <summary>
        /// 获取游戏服务器地址
        /// </summary>
        /// <param name="relatePath"></param>
        /// <returns></returns>
        public static string GetGameServer(string relatePath = "")
        {
            // Plain concatenation with no separator inserted; this and the other server getters
            // below that use +, so the configured base must end with any slash the relative part
            // needs.
            return _currentInfo.GameUrl + relatePath;
        }

        /// <summary>
        /// 获取文件上传服务器
        /// </summary>
        /// <returns></returns>
        public static string GetUploadFileServer(string relativePath = "")
        {
            return _currentInfo.UploadUrl + relativePath;
        }

        /// <summary>
        /// Changes only UploadUrl on the current info object; a later SetGameConfigInfo replaces
        /// the whole object.
        /// </summary>
        public static void SetUploadFileServer(string address)
        {
            _currentInfo.UploadUrl = address;
        }

        /// <summary>
        /// 获取文件下载服务器
        /// </summary>
        /// <returns></returns>
        public static string GetDownloadFileServer(string relativePath = "")
        {
            return _currentInfo.DownloadUrl + relativePath;
        }

        public static string GetDataAnalysisServer(string relativePath = "")
        {
            return _currentInfo.AnalysisUrl + relativePath;
        }

        public static void SetDownloadFileServer(string address)
        {
            _currentInfo.DownloadUrl = address;
        }

        public static string GetResourceServer(string platform, string relativePath = "")
        {
            // Path.Combine can join with a backslash on Windows, so all backslashes are turned
            // into forward slashes to keep a usable URL. The result is
            // ResourceUrl/base/resource/platform/relativePath.
            return Path.Combine(Path.Combine(_currentInfo.ResourceUrl, "base/resource/" + platform), relativePath).Replace('\\', '/');
        }

        /// <summary>
        /// 获取游戏资源加载服务器
        /// </summary>
        /// <returns></returns>
        public static string GetResourceVersionServer(string platform = "")
        {
            // Uses the login platform's channel name as a path segment, so
            // LoginPlatform.GamePlatform.Channel must be available when this is called; the result
            // ends with /version.
            return
                Path.Combine(
                    _currentInfo.ResourceUrl,
                    LoginPlatform.GamePlatform.Channel.Name + "/resource/" + platform + "/version");
        }

        /// <summary>
        /// 获取游戏程序版本信息
        /// </summary>
        /// <returns></returns>
        public static string GetPackageVersionServer(string platform)
        {
            // Appended directly to ProgramVersionCheckUrl, which therefore needs its own trailing
            // slash; it also depends on the channel name being available.
            return _currentInfo.ProgramVersionCheckUrl + LoginPlatform.GamePlatform.Channel.Name + "/package/" + platform +
                   "/version";
        }

        /// <summary>
        /// 根据JSON串设置程序配置信息
        /// </summary>
        /// <param name="configString"></param>
        public static void SetConfigData(string configString)
        {
            // Json.NET creates the object through its default constructor, so fields absent from
            // the JSON keep the built-in defaults.
            var info = Newtonsoft.Json.JsonConvert.DeserializeObject<GameConfigInfo>(configString);
            SetGameConfigInfo(info);
        }

        /// <summary>
        /// 设置游戏配置信息
        /// </summary>
        /// <param name="info"></param>
        public static void SetGameConfigInfo(GameConfigInfo info)
        {
            SetUploadFileServer(info.UploadUrl);
            SetDownloadFileServer(info.DownloadUrl);
            // From here on every getter reads the new object, including its login map.
            _currentInfo = info;
        }

        public static string GetHelpUrl()
        {
            // Appends the localization manager's current language code as a query parameter,
            // assuming HelpUrl carries no query string of its own.
            return _currentInfo.HelpUrl + "?language=" + I2.Loc.LocalizationManager.CurrentLanguageCode;
        }

        public static string GetInternalNoticeUrl()
        {
            return _currentInfo.InternalNoticeUrl;
        }

        public static string GetNoticeUrl()
        {
            return _currentInfo.NoticeUrl;
        }

        public static string GetThirdPartLoginListUrl()
        {
            return _currentInfo.ThirdPartLoginListUrl;
        }

        public static string GetThirdPartLoginUrl(string type)
        {
            string url;
            // TryGetValue leaves url null for an unknown type, so callers get null rather than an
            // exception.
            _currentInfo.ThirdPartLoginUrl.TryGetValue(type, out url);
            return url;
        }

        public static void SetThirdPartLoginUrl(string wxUrl, string qqUrl)
        {
            // Indexer assignment adds a missing key or overwrites an existing one. It writes into
            // the current info's map, so a later SetGameConfigInfo discards these values.
            _currentInfo.ThirdPartLoginUrl["wx"] = wxUrl;
            _currentInfo.ThirdPartLoginUrl["qq"] = qqUrl;
        }
    }
}
