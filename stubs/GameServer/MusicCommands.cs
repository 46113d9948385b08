// Stand-in of the game's server (not rebuilt): the music commands of the music select panel (MusicResource 10301 is in
// LevelCommands.cs). Each reply's "message" has the shape the client's class parses:
//   AddFavoriteRes 10303  Script.Net.FavoriteCallbackMessage {flat, resId} (RemoteMusicModule)
//   RemoveFavoriteRes     Script.Net.FavoriteCallbackMessage {flat, resId} (RemoteMusicModule)
//     10304
//   SearchMusic 10305     Script.Net.RemoteMusicListCallbackMessage {pageNo, pageSize, totalNum, datas: [RemoteMusicData]}
//   FavoriteResList 10306 Script.Net.FavoriteMusicListCallbackMessage {pageNo, pageSize, totalNum, datas}: type 0 the
//                         account's online favourites, type 1 its built-in ones (negative ids, known by id alone)
// What it keeps: the online tracks are the files listed in <files folder>/music/music.json ({id, resourceName,
// creator, accId, duration in ms}, the file music/<resourceName> beside it, its MD5 the track's version), served under
// /files/music/, and the tracks players uploaded (LevelStore's musics, served under /files/upload/); each account's
// favourites in <data folder>/music.json (rewritten after each change).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>Command ids of the music commands, from the client's CmdId enum.</summary>
        public static class MusicCmd
        {
            public const int AddFavoriteRes = 10303;
            public const int RemoveFavoriteRes = 10304;
            public const int SearchMusic = 10305;
            public const int FavoriteResList = 10306;
        }

        /// <summary>The client's NetErrorCode.MEDIA_EXCEPTION: a track that the stand-in does not keep.</summary>
        public const int MediaException = -99998;

        private class MusicTrack
        {
            public long id;
            public string resourceName;
            public string creator;
            public long accId;
            public int duration;
            public string version;
            public string url;
        }

        private class Favorite
        {
            public long resId;
            public int type;
        }

        private List<MusicTrack> _tracks;
        private Dictionary<long, List<Favorite>> _favorites;

        private string FavoritesFile => Path.Combine(DataDir, "music.json");

        private static readonly JsonSerializerOptions MusicJson = new JsonSerializerOptions {IncludeFields = true, WriteIndented = true};

        /// <summary>The catalogue and the favourites, read on first use.</summary>
        private void LoadMusic()
        {
            if (_tracks != null) return;
            _tracks = new List<MusicTrack>();
            string index = Path.Combine(FilesDir, "music", "music.json");
            if (File.Exists(index))
            {
                foreach (var track in JsonSerializer.Deserialize<List<MusicTrack>>(File.ReadAllText(index), MusicJson))
                {
                    string file = Path.Combine(FilesDir, "music", track.resourceName);
                    if (!File.Exists(file)) continue;
                    using (var md5 = MD5.Create())
                    {
                        track.version = BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(file))).Replace("-", "").ToLowerInvariant();
                    }
                    track.url = "music/" + Uri.EscapeDataString(track.resourceName);
                    _tracks.Add(track);
                }
            }
            _favorites = File.Exists(FavoritesFile)
                ? JsonSerializer.Deserialize<Dictionary<long, List<Favorite>>>(File.ReadAllText(FavoritesFile), MusicJson)
                : new Dictionary<long, List<Favorite>>();
        }

        /// <summary>The catalogue's tracks, then the uploaded ones.</summary>
        private List<MusicTrack> Tracks()
        {
            LoadMusic();
            return _tracks.Concat(Online.Musics.Select(m => new MusicTrack
            {
                id = m.id, resourceName = m.resourceName, accId = m.accId, duration = m.duration, version = m.version,
                creator = _store.FindById(m.accId)?.roles.nickName, url = "upload/" + m.file,
            })).ToList();
        }

        private List<Favorite> FavoritesOf(AccountRecord account)
        {
            LoadMusic();
            if (!_favorites.TryGetValue(account.accId, out var list))
            {
                list = new List<Favorite>();
                _favorites[account.accId] = list;
            }
            return list;
        }

        private JsonObject TrackJson(MusicTrack t, AccountRecord account)
        {
            return new JsonObject
            {
                ["id"] = t.id,
                ["accId"] = t.accId,
                ["version"] = t.version,
                ["resourceName"] = t.resourceName,
                ["favorite"] = account != null && FavoritesOf(account).Any(f => f.resId == t.id) ? 1 : 0,
                ["creator"] = t.creator,
                ["duration"] = t.duration,
                ["resourceUrl_1"] = t.url,
                ["type"] = 0,
            };
        }

        private static JsonObject Page(int pageNo, int pageSize, IEnumerable<JsonObject> all)
        {
            var list = all.ToList();
            var datas = new JsonArray();
            foreach (var item in list.Skip(pageNo * pageSize).Take(pageSize)) datas.Add(item);
            return new JsonObject {["pageNo"] = pageNo, ["pageSize"] = pageSize, ["totalNum"] = list.Count, ["datas"] = datas};
        }

        private JsonObject DoSearchMusic(AccountRecord account, JsonObject msg)
        {
            string q = Str(msg, "q");
            var found = Tracks().Where(t => string.IsNullOrEmpty(q) || t.resourceName.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0);
            return Page(Int(msg, "pageNo"), Math.Max(1, Int(msg, "pageSize")), found.Select(t => TrackJson(t, account)));
        }

        /// <summary>Adds or removes a favourite: an online one must be a kept track (a built-in one, type 1, is known by
        /// its id alone); flat tells whether the list changed.</summary>
        private JsonObject DoFavorite(AccountRecord account, JsonObject msg, bool add)
        {
            long resId = Long(msg, "resId");
            int type = Int(msg, "type");
            var list = FavoritesOf(account);
            if (add && type == 0 && Tracks().All(t => t.id != resId))
            {
                throw new CommandError(MediaException, "no online track " + resId);
            }
            bool changed = add ? list.All(f => f.resId != resId) : list.RemoveAll(f => f.resId == resId) > 0;
            if (add && changed) list.Add(new Favorite {resId = resId, type = type});
            if (changed) File.WriteAllText(FavoritesFile, JsonSerializer.Serialize(_favorites, MusicJson));
            return new JsonObject {["flat"] = changed, ["resId"] = resId};
        }

        private JsonObject DoFavoriteList(AccountRecord account, JsonObject msg)
        {
            int type = Int(msg, "type");
            var items = new List<JsonObject>();
            var tracks = Tracks();
            foreach (var f in FavoritesOf(account).Where(f => f.type == type))
            {
                var track = tracks.FirstOrDefault(t => t.id == f.resId);
                items.Add(track != null ? TrackJson(track, account) : new JsonObject {["id"] = f.resId, ["favorite"] = 1, ["type"] = f.type});
            }
            return Page(0, Math.Max(1, items.Count), items);
        }
    }
}
