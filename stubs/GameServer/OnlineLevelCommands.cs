// Stand-in of the game's server (not rebuilt): the online levels, answered from what LevelStore keeps. Each reply has
// the shape that the client's class named here parses:
//   RemoteLevel1 10200       Script.Net.GetRemoteLevelCallbackMessage {pageNo, pageSize, totalNum, type, datas} (the
//                            lists RecommList, LatedList, FocusList, MineOtherList, UploadedList, SearchList through
//                            GameRequestModule); type 0 recommended (or a search with q by id, level name or music
//                            name), 1 latest, 3 tag q, 4 difficulty q, 5 player q, 6 an account's uploads, 8 selected
//                            (liked ones), 9 played, 10 liked, 11 own uploads
//   RemoteLevel2 10201       the same, for OtherPlayerList (another player's profile): type 6 with accId
//   RemotePushLevel 10800    Script.Net.GetRemotePushLevelCallbackMessage {datas} (PushList): the most played
//   RemoteLevelAddress 10104 Script.Net.DownloadRemoteAddressMessage {gameLevelId, gameUrl_1}
//                            (DownloadRemoteLevelAddressRequest); the package is served as /files/<gameUrl_1>
//   MusicResource 10301      JObject read by DownloadRemoteLevelPanel.ProcessMessage: resourceName, resourceUrl_1
//   Praise 10102             PraiseInfo {up, down, voting} (Praise): like, or take the like back; only after playing,
//                            never one's own level
//   RemoteLevelTag 10601, DeleteLevelTag 10603, GetLevelTag 10604
//                            Script.Net.OperateTagCallbackMessage {labelStr, myLabelStr} (LevelItemTag); at most three
//                            tags of one account on a level
//   RemoteLevelHotTag 10602  Script.Net.RemoteLevelTagCallbackMessage {labelStr} (LevelItemTag, UploadLevelPanel)
//   PlayGame 10505           any reply (LevelPlayRequest): the level is put in the player's played list
//   LevelProgress 10501      Script.Net.AdventureLevelCallbackMessage (LevelPlayRemoteTrick): the best progress kept
// The GET requests (NetManager.SendGetRequest, reply read as JSON by the callers):
//   /game/playGame?gameId          a replay (LevelPlayRemoteTrick); {errCode}
//   /game/delMyPlayed?gameId       takes a level off the played list (DeleteRemoteLevelPanel); {errCode}
//   /game/disableGame?gameId       withdraws an own upload (DeleteRemoteLevelPanel); {error}
//   /game/saveGameLevelCommon?gameId&str  the player's data of a level (RemoteLevelList); {errCode}
// The multipart posts (NetManager.SendUploadRequest, reply read by UploadLevelPanel):
//   /res/addEditMusic   fields resourceName, version, duration, file file_game_asset; {errCode, resId}
//   /game/addEditGame   fields gameName, description, musicName, resStr, levelmode, continueTime, gameStr, labelStr,
//                       files file_game_asset (the level package: the zip of the level's folder, holding info.uli)
//                       and file_game_image_l (thumbnail); {errCode, gameId}
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public partial class GameServer
    {
        public const int MaxTagsPerAccount = 3;
        public const int MaxTagLength = 10;

        private OnlineLevelStore _online;

        private OnlineLevelStore Online => _online ??= new OnlineLevelStore(DataDir);

        // ---- commands -----------------------------------------------------------------------------------------------

        private JsonObject DoRemoteLevel(AccountRecord account, JsonObject msg)
        {
            int type = Int(msg, "type");
            int pageSize = Math.Max(1, Int(msg, "pageSize"));
            int pageNo = Math.Max(0, Int(msg, "pageNo"));
            string q = (Str(msg, "q") ?? "").Trim();
            string me = account.accId.ToString();
            IEnumerable<OnlineLevel> live = Online.Levels.Where(l => l.status == 0);
            IEnumerable<OnlineLevel> found;
            switch (type)
            {
                case 0:
                    found = q.Length == 0
                        ? live.OrderByDescending(l => l.likes.Count).ThenByDescending(l => l.gameNum)
                        : live.Where(l => l.id.ToString() == q || (l.gameName ?? "").Contains(q, StringComparison.OrdinalIgnoreCase)
                            || (l.musicName ?? "").Contains(q, StringComparison.OrdinalIgnoreCase));
                    break;
                case 1: found = live.OrderByDescending(l => l.id); break;
                case 3: found = live.Where(l => l.labels.Values.Any(t => t.Contains(q, StringComparer.OrdinalIgnoreCase))); break;
                case 4: found = live.Where(l => Difficulty(l).ToString() == q); break;
                case 5: found = live.Where(l => l.accId.ToString() == q || (Creator(l) ?? "").Contains(q, StringComparison.OrdinalIgnoreCase)); break;
                case 6: found = live.Where(l => l.accId == Long(msg, "accId")); break;
                case 8: found = live.Where(l => l.likes.Count > 0).OrderByDescending(l => l.likes.Count); break;
                case 9:
                    found = live.Where(l => l.plays.TryGetValue(me, out var p) && !p.removed)
                        .OrderByDescending(l => l.plays[me].lastPlayedUtc);
                    break;
                case 10: found = live.Where(l => l.likes.Contains(account.accId)); break;
                case 11: found = live.Where(l => l.accId == account.accId).OrderByDescending(l => l.id); break;
                default: throw new CommandError(ErrorCode.CMD_EXCEPTION, "unknown level list type " + type);
            }
            var all = found.ToList();
            var datas = new JsonArray();
            foreach (var level in all.Skip(pageNo * pageSize).Take(pageSize)) datas.Add(OnlineLevelJson(level, account));
            return new JsonObject
            {
                ["pageNo"] = pageNo, ["pageSize"] = pageSize, ["totalNum"] = all.Count, ["type"] = type, ["datas"] = datas,
            };
        }

        private JsonObject DoPushLevel(AccountRecord account)
        {
            var datas = new JsonArray();
            foreach (var level in Online.Levels.Where(l => l.status == 0).OrderByDescending(l => l.gameNum)
                         .ThenByDescending(l => l.id).Take(10))
            {
                datas.Add(OnlineLevelJson(level, account));
            }
            return new JsonObject {["datas"] = datas};
        }

        private JsonObject DoLevelAddress(JsonObject msg)
        {
            var level = RequireLevel(Long(msg, "gameLevelId"));
            return new JsonObject {["gameLevelId"] = level.id.ToString(), ["gameUrl_1"] = "upload/" + level.file};
        }

        private JsonObject DoMusicResource(JsonObject msg)
        {
            var music = Online.FindMusic(Long(msg, "resourceId"));
            if (music == null)
            {
                throw new CommandError(ErrorCode.CMD_EXCEPTION, "no track " + Long(msg, "resourceId"));
            }
            return new JsonObject
            {
                ["id"] = music.id, ["accId"] = music.accId, ["version"] = music.version,
                ["resourceName"] = music.resourceName, ["duration"] = music.duration,
                ["resourceUrl"] = "upload/" + music.file, ["resourceUrl_1"] = "upload/" + music.file,
                ["type"] = 0, ["status"] = 0, ["createDttm"] = new DateTimeOffset(music.createdUtc).ToUnixTimeMilliseconds(),
            };
        }

        private JsonObject DoPraise(AccountRecord account, JsonObject msg)
        {
            var level = RequireLevel(Long(msg, "gameId"));
            if (level.accId == account.accId)
            {
                throw new CommandError(ErrorCode.NOT_ALLOW_PRAISE_SELF, "one's own level can't be liked");
            }
            if (!level.plays.TryGetValue(account.accId.ToString(), out var play) || play.schedule <= 0)
            {
                throw new CommandError(ErrorCode.CMD_EXCEPTION, "play the level before liking it");
            }
            if (!level.likes.Remove(account.accId))
            {
                level.likes.Add(account.accId);
            }
            Online.Save();
            return new JsonObject
            {
                ["up"] = level.likes.Count, ["down"] = 0, ["voting"] = level.likes.Contains(account.accId) ? 1 : 0,
            };
        }

        /// <summary>RemoteLevelTag (add), DeleteLevelTag (remove) and GetLevelTag {labelStr, gameLevelId}.</summary>
        private JsonObject DoTag(AccountRecord account, JsonObject msg, int cmd)
        {
            var level = RequireLevel(Long(msg, "gameLevelId"));
            string me = account.accId.ToString();
            if (!level.labels.TryGetValue(me, out var mine))
            {
                mine = new List<string>();
            }
            string text = (Str(msg, "labelStr") ?? "").Trim();
            if (cmd == Cmd.RemoteLevelTag)
            {
                if (text.Length == 0 || text.Length > MaxTagLength || text.IndexOfAny(new[] {',', ':'}) >= 0)
                {
                    throw new CommandError(ErrorCode.CMD_EXCEPTION, "a tag is 1 to " + MaxTagLength + " characters, without ',' or ':'");
                }
                if (!mine.Contains(text))
                {
                    if (mine.Count >= MaxTagsPerAccount)
                    {
                        throw new CommandError(ErrorCode.CMD_EXCEPTION, "at most " + MaxTagsPerAccount + " tags on a level");
                    }
                    mine.Add(text);
                }
            }
            else if (cmd == Cmd.DeleteLevelTag)
            {
                mine.Remove(text);
            }
            if (cmd != Cmd.GetLevelTag)
            {
                if (mine.Count > 0) level.labels[me] = mine; else level.labels.Remove(me);
                Online.Save();
            }
            return new JsonObject {["labelStr"] = SortLabels(level), ["myLabelStr"] = string.Join(",", mine)};
        }

        private JsonObject DoHotTag()
        {
            var hot = Online.Levels.Where(l => l.status == 0).SelectMany(l => l.labels.Values.SelectMany(t => t))
                .GroupBy(t => t).OrderByDescending(g => g.Count()).ThenBy(g => g.Key, StringComparer.Ordinal).Take(9)
                .Select(g => g.Key);
            return new JsonObject {["labelStr"] = string.Join(",", hot)};
        }

        private JsonObject DoPlayOnline(AccountRecord account, JsonObject msg)
        {
            var level = RequireLevel(Long(msg, "gameId"));
            Played(level, account);
            Online.Save();
            return new JsonObject {["gameId"] = level.id};
        }

        private JsonObject DoLevelProgress(AccountRecord account, JsonObject msg)
        {
            var level = RequireLevel(Long(msg, "gameId"));
            var play = Played(level, account);
            int schedule = Math.Clamp(Int(msg, "schedule"), 0, 100);
            if (schedule >= 100 && play.schedule < 100)
            {
                level.passNum++;
            }
            play.schedule = Math.Max(play.schedule, schedule);
            Online.Save();
            // Progress on a player's level earns nothing here: no coins, keys or experience are granted.
            return new JsonObject
            {
                ["gameLevelId"] = level.id, ["money"] = 0, ["coin"] = 0, ["addExp"] = 0, ["exp"] = account.roles.exp,
                ["level"] = account.roles.level, ["hp"] = 0, ["ahp"] = 0, ["rareNum"] = 0, ["commonNum"] = 0,
                ["schedule"] = play.schedule,
            };
        }

        // ---- GET requests and uploads -------------------------------------------------------------------------------

        /// <summary>The GET requests under /game/ (path without "/app"), with their query; returns the reply JSON.</summary>
        public string HandleGet(string path, string sessionId, IDictionary<string, string> query)
        {
            lock (_lock)
            {
                bool disable = path == "/game/disableGame";
                string codeField = disable ? "error" : "errCode";
                try
                {
                    var account = RequireSession(sessionId);
                    query.TryGetValue("gameId", out string gameId);
                    long.TryParse(gameId, out long id);
                    var level = RequireLevel(id);
                    string me = account.accId.ToString();
                    switch (path)
                    {
                        case "/game/playGame":
                            Played(level, account);
                            break;
                        case "/game/delMyPlayed":
                            if (!level.plays.TryGetValue(me, out var play) || play.removed)
                                throw new CommandError(ErrorCode.CMD_EXCEPTION, "level " + id + " is not in the played list");
                            play.removed = true;
                            break;
                        case "/game/disableGame":
                            if (level.accId != account.accId)
                                throw new CommandError(ErrorCode.CMD_EXCEPTION, "only its author can withdraw level " + id);
                            level.status = 1;
                            break;
                        case "/game/saveGameLevelCommon":
                            Played(level, account).commonStr = query.TryGetValue("str", out string str) ? str : null;
                            break;
                        default:
                            throw new CommandError(ErrorCode.CMD_EXCEPTION, "no route " + path);
                    }
                    Online.Save();
                    WriteLog("GET " + path + " " + gameId + " -> ok");
                    return new JsonObject {[codeField] = 0}.ToJsonString(WireJson);
                }
                catch (CommandError e)
                {
                    WriteLog("GET " + path + " -> " + e.Code + " " + e.Message);
                    return new JsonObject {[codeField] = e.Code, ["err"] = e.Message}.ToJsonString(WireJson);
                }
            }
        }

        /// <summary>The multipart posts res/addEditMusic and game/addEditGame (path without "/app"): the form's text
        /// fields and its files by field name. Returns the reply JSON.</summary>
        public string HandleUpload(string path, string sessionId, IDictionary<string, string> fields, IDictionary<string, byte[]> files)
        {
            lock (_lock)
            {
                try
                {
                    var account = RequireSession(sessionId);
                    files.TryGetValue("file_game_asset", out byte[] asset);
                    if (asset == null || asset.Length == 0)
                    {
                        throw new CommandError(ErrorCode.MEDIA_EXCEPTION, "no file_game_asset in the upload");
                    }
                    JsonObject reply;
                    if (path == "/res/addEditMusic")
                    {
                        string name = Field(fields, "resourceName");
                        var music = Online.AddMusic(new OnlineMusic
                        {
                            accId = account.accId, resourceName = name, version = Field(fields, "version"),
                            duration = int.TryParse(Field(fields, "duration"), out int d) ? d : 0,
                        });
                        music.file = Online.Keep("music", music.id + Path.GetExtension(name ?? ""), asset);
                        reply = new JsonObject {["errCode"] = 0, ["resId"] = music.id};
                    }
                    else if (path == "/game/addEditGame")
                    {
                        CheckPackage(asset);
                        long resId = long.TryParse(Field(fields, "resStr"), out long r) ? r : 0;
                        if (resId != 0 && Online.FindMusic(resId) == null)
                        {
                            throw new CommandError(ErrorCode.CMD_EXCEPTION, "no track " + resId);
                        }
                        var level = Online.AddLevel(new OnlineLevel
                        {
                            accId = account.accId, gameName = Field(fields, "gameName"), description = Field(fields, "description"),
                            musicName = Field(fields, "musicName"), resId = resId, gameStr = Field(fields, "gameStr"),
                            levelmode = int.TryParse(Field(fields, "levelmode"), out int m) ? m : 0,
                            continueTime = int.TryParse(Field(fields, "continueTime"), out int c) ? c : 0,
                        });
                        level.file = Online.Keep("levels", level.id + ".zip", asset);
                        if (files.TryGetValue("file_game_image_l", out byte[] image) && image != null && image.Length > 0)
                        {
                            level.image = Online.Keep("images", level.id + ".png", image);
                        }
                        var tags = (Field(fields, "labelStr") ?? "").Split(',').Select(t => t.Trim())
                            .Where(t => t.Length > 0 && t.Length <= MaxTagLength && t.IndexOf(':') < 0).Distinct()
                            .Take(MaxTagsPerAccount).ToList();
                        if (tags.Count > 0) level.labels[account.accId.ToString()] = tags;
                        reply = new JsonObject {["errCode"] = 0, ["gameId"] = level.id};
                    }
                    else
                    {
                        throw new CommandError(ErrorCode.CMD_EXCEPTION, "no route " + path);
                    }
                    Online.Save();
                    WriteLog("upload " + path + " -> " + reply.ToJsonString(WireJson));
                    return reply.ToJsonString(WireJson);
                }
                catch (CommandError e)
                {
                    WriteLog("upload " + path + " -> " + e.Code + " " + e.Message);
                    return new JsonObject {["errCode"] = e.Code, ["err"] = e.Message}.ToJsonString(WireJson);
                }
            }
        }

        /// <summary>Routes /app/game/... and /app/res/...: GETs by their query, POSTs as multipart forms.</summary>
        private void ServeLevelRequest(HttpListenerContext context, string path, string query, string sessionId)
        {
            string reply;
            if (context.Request.HttpMethod == "POST")
            {
                var fields = new Dictionary<string, string>();
                var files = new Dictionary<string, byte[]>();
                byte[] body;
                using (var buffer = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(buffer);
                    body = buffer.ToArray();
                }
                ReadMultipart(context.Request.ContentType, body, fields, files);
                reply = HandleUpload(path, sessionId, fields, files);
            }
            else
            {
                var parameters = new Dictionary<string, string>();
                foreach (var pair in query.Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0) parameters[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
                reply = HandleGet(path, sessionId, parameters);
            }
            WriteBytes(context.Response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(reply));
        }

        /// <summary>Splits a multipart/form-data body into its text fields and its files (the parts with a filename).</summary>
        private static void ReadMultipart(string contentType, byte[] body, Dictionary<string, string> fields, Dictionary<string, byte[]> files)
        {
            int b = (contentType ?? "").IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0) return;
            byte[] boundary = Encoding.ASCII.GetBytes("--" + contentType.Substring(b + 9).Trim('"', ' '));
            int pos = IndexOf(body, boundary, 0);
            while (pos >= 0)
            {
                int start = pos + boundary.Length + 2; // past the boundary and its CRLF
                int next = IndexOf(body, boundary, start);
                if (next < 0) break;
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (headEnd > 0 && headEnd < next)
                {
                    string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                    string name = HeaderParam(head, "name");
                    byte[] content = body.Skip(headEnd + 4).Take(next - 2 - headEnd - 4).ToArray();
                    if (name != null)
                    {
                        if (HeaderParam(head, "filename") != null) files[name] = content;
                        else fields[name] = Encoding.UTF8.GetString(content);
                    }
                }
                pos = next;
            }
        }

        private static string HeaderParam(string head, string name)
        {
            foreach (var piece in head.Split(';', '\n'))
            {
                string p = piece.Trim();
                if (p.StartsWith(name + "=\"", StringComparison.OrdinalIgnoreCase)) return p.Substring(name.Length + 2).TrimEnd('\r', '"');
            }
            return null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int k = 0;
                while (k < pattern.Length && data[i + k] == pattern[k]) k++;
                if (k == pattern.Length) return i;
            }
            return -1;
        }

        // ---- helpers ------------------------------------------------------------------------------------------------

        private OnlineLevel RequireLevel(long id)
        {
            var level = Online.FindLevel(id);
            if (level == null)
            {
                throw new CommandError(ErrorCode.CMD_EXCEPTION, "no level " + id);
            }
            return level;
        }

        /// <summary>The account's record of the level, made on its first play (which counts one more player).</summary>
        private static OnlinePlay Played(OnlineLevel level, AccountRecord account)
        {
            string me = account.accId.ToString();
            if (!level.plays.TryGetValue(me, out var play))
            {
                play = new OnlinePlay();
                level.plays[me] = play;
                level.gameNum++;
            }
            play.removed = false;
            play.lastPlayedUtc = DateTime.UtcNow;
            return play;
        }

        /// <summary>A level package is the zip of a level's folder: it must hold the level's info.uli.</summary>
        private static void CheckPackage(byte[] package)
        {
            try
            {
                using var zip = new ZipArchive(new MemoryStream(package), ZipArchiveMode.Read);
                if (zip.GetEntry("info.uli") != null) return;
            }
            catch (InvalidDataException)
            {
            }
            throw new CommandError(ErrorCode.MEDIA_EXCEPTION, "the level package is not a zip holding info.uli");
        }

        private string Creator(OnlineLevel level)
        {
            var author = _store.FindById(level.accId);
            return author == null ? null : NonEmpty(author.roles.nickName) ?? author.accName;
        }

        /// <summary>1 (easiest) to 7 from the share of players who passed; 0 before anyone played.</summary>
        private static int Difficulty(OnlineLevel level)
        {
            if (level.gameNum == 0) return 0;
            double passed = Math.Min(1.0, (double) level.passNum / level.gameNum);
            return 1 + (int) Math.Round((1 - passed) * 6);
        }

        /// <summary>The level's tags, most given first, each with its weight: the share (in percent) of the most given
        /// tag's count, e.g. "fast:100,hard:50".</summary>
        private static string SortLabels(OnlineLevel level)
        {
            var counts = level.labels.Values.SelectMany(t => t).GroupBy(t => t)
                .OrderByDescending(g => g.Count()).ThenBy(g => g.Key, StringComparer.Ordinal).ToList();
            if (counts.Count == 0) return "";
            int max = counts[0].Count();
            return string.Join(",", counts.Select(g => g.Key + ":" + g.Count() * 100 / max));
        }

        /// <summary>A level as the client's RemoteLevelInfo reads it, seen by the given account.</summary>
        private JsonObject OnlineLevelJson(OnlineLevel level, AccountRecord viewer)
        {
            var author = _store.FindById(level.accId);
            level.plays.TryGetValue(viewer.accId.ToString(), out var play);
            level.labels.TryGetValue(viewer.accId.ToString(), out var mine);
            string image = level.image == null ? "" : "upload/" + level.image;
            return new JsonObject
            {
                ["accId"] = level.accId, ["icon"] = author?.roles.icon, ["id"] = level.id, ["parentId"] = 1,
                ["gameName"] = level.gameName, ["description"] = level.description, ["creator"] = Creator(level),
                ["imageSmall"] = image, ["imageSmall_1"] = image, ["imageLarge"] = image, ["imageLarge_1"] = image,
                ["gameUrl"] = "upload/" + level.file, ["gameUrl_1"] = "upload/" + level.file,
                ["type"] = 0, ["subType"] = 0, ["favorite"] = 0,
                ["voting"] = level.likes.Contains(viewer.accId) ? 1 : 0, ["up"] = level.likes.Count, ["down"] = 0,
                ["continueTime"] = level.continueTime, ["userSchedule"] = play?.schedule ?? 0,
                ["gameNum"] = level.gameNum, ["passNum"] = level.passNum, ["status"] = level.status,
                ["sortLabels"] = SortLabels(level), ["myLabels"] = mine == null ? "" : string.Join(",", mine),
                ["musicName"] = level.musicName, ["difficulty"] = Difficulty(level), ["levelmode"] = level.levelmode,
                ["interest"] = 0, ["commonStr"] = play?.commonStr, ["gameCommonStr"] = level.gameStr,
            };
        }

        private static long Long(JsonObject o, string key)
        {
            return long.TryParse(Str(o, key), out long v) ? v : 0;
        }

        private static string Field(IDictionary<string, string> fields, string key)
        {
            return fields.TryGetValue(key, out string v) ? v : null;
        }
    }
}
