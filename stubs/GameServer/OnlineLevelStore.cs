// Stand-in of the game's server (not rebuilt). What the stand-in keeps of the online levels: the uploaded levels and
// tracks, with who liked, tagged and played each, in memory and in <data folder>/online_levels.json (rewritten after
// each change, read back at start); the uploaded files themselves under <data folder>/upload/, served as /files/upload/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GameServerStub
{
    /// <summary>One account's record of a level: its best progress, whether it removed the level from its played
    /// list, and the user data the client saves (RemoteLevelInfo.commonStr).</summary>
    public class OnlinePlay
    {
        public int schedule;
        public bool removed;
        public string commonStr;
        public DateTime lastPlayedUtc;
    }

    public class OnlineLevel
    {
        public long id;
        public long accId;
        public string gameName;
        public string description;
        public string musicName;
        /// <summary>The uploaded track the level plays (resStr of the upload).</summary>
        public long resId;
        public int levelmode;
        public int continueTime;
        public int difficulty;
        /// <summary>The level's extra info (gameStr of the upload, the client's LevelExtraInfo).</summary>
        public string gameStr;
        /// <summary>0 published, 1 withdrawn by its author (/game/disableGame).</summary>
        public int status;
        public long gameNum;
        public long passNum;
        public DateTime createdUtc;
        /// <summary>Paths under the upload folder: the level package and its large thumbnail (null when none).</summary>
        public string file;
        public string image;
        public List<long> likes = new List<long>();
        /// <summary>Each account's own tags (at most three), keyed by account id.</summary>
        public Dictionary<string, List<string>> labels = new Dictionary<string, List<string>>();
        public Dictionary<string, OnlinePlay> plays = new Dictionary<string, OnlinePlay>();
    }

    public class OnlineMusic
    {
        public long id;
        public long accId;
        public string resourceName;
        public string version;
        public int duration;
        public string file;
        public DateTime createdUtc;
    }

    /// <summary>Layout of online_levels.json.</summary>
    public class OnlineStoreFile
    {
        public int version = 1;
        public long nextLevelId = OnlineLevelStore.FirstLevelId;
        public long nextMusicId = 1;
        public List<OnlineLevel> levels = new List<OnlineLevel>();
        public List<OnlineMusic> musics = new List<OnlineMusic>();
    }

    /// <summary>Levels and tracks in memory, saved to a JSON file; GameServer serialises access with its lock.</summary>
    public class OnlineLevelStore
    {
        public const long FirstLevelId = 100001;

        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            WriteIndented = true,
        };

        private readonly string _filePath;
        private OnlineStoreFile _data;

        public OnlineLevelStore(string dataDir)
        {
            UploadDir = Path.Combine(dataDir, "upload");
            Directory.CreateDirectory(UploadDir);
            _filePath = Path.Combine(dataDir, "online_levels.json");
            if (File.Exists(_filePath))
            {
                _data = JsonSerializer.Deserialize<OnlineStoreFile>(File.ReadAllText(_filePath, Encoding.UTF8), JsonOptions);
            }
            _data ??= new OnlineStoreFile();
        }

        /// <summary>The folder of the uploaded files, served under /files/upload/.</summary>
        public string UploadDir { get; }

        public List<OnlineLevel> Levels => _data.levels;

        public List<OnlineMusic> Musics => _data.musics;

        public void Save()
        {
            AccountStore.WriteFile(_filePath, _data, JsonOptions);
        }

        public OnlineLevel FindLevel(long id)
        {
            return _data.levels.Find(l => l.id == id);
        }

        public OnlineMusic FindMusic(long id)
        {
            return _data.musics.Find(m => m.id == id);
        }

        /// <summary>Writes an uploaded file under the upload folder and returns its path there ("levels/100001.zip").</summary>
        public string Keep(string folder, string name, byte[] bytes)
        {
            Directory.CreateDirectory(Path.Combine(UploadDir, folder));
            File.WriteAllBytes(Path.Combine(UploadDir, folder, name), bytes);
            return folder + "/" + name;
        }

        public OnlineLevel AddLevel(OnlineLevel level)
        {
            level.id = _data.nextLevelId++;
            level.createdUtc = DateTime.UtcNow;
            _data.levels.Add(level);
            return level;
        }

        public OnlineMusic AddMusic(OnlineMusic music)
        {
            music.id = _data.nextMusicId++;
            music.createdUtc = DateTime.UtcNow;
            _data.musics.Add(music);
            return music;
        }
    }
}
