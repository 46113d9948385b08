// Stand-in of the game's server (not rebuilt): the commands of playing the adventure levels. Each reply's "message" has the shape
// the client's handler for that command parses:
//   AdventureDataList 10502  {result: [Script.Net.AdventureLevelCallbackMessage]} (AdventureLevelPanel.ProcessMessage),
//                            one entry a level of the adventure table, with the player's best and items on it
//   AdventureData 10503      Script.Net.AdventureLevelCallbackMessage (LevelPlayAdventureTrick.OnAdventureLevelCallback):
//                            the run's progress; coins and exp only for the part of the level beyond the best before
//   PlayGame 10505           no fields read (LevelPlayRequest.ProcessMessage); refused for a locked level (a gameId
//                            that no adventure level has goes to the online levels, LevelCommands.cs)
//   GET app/game/playGame    NetManager.SendGetRequest of a replay (LevelPlayAdventureTrick.SendPlayToServer, whose
//                            callback reads nothing): counts the play of the adventure level gameId; {errCode}
// The adventure levels, their coins, exp and the rare items that unlock them come from the game's own table
// (Assets/SourcePackage/storage/data/config_data/adventure_level_list_data.asset), the levels of exp from
// player_level_data.asset; each player's progress is kept in adventure.json beside accounts.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public static class AdventureCmd
    {
        public const int AdventureDataList = 10502;
        public const int AdventureData = 10503;
    }

    /// <summary>A player's record on one level: best progress in percent, items taken, coins granted.</summary>
    public class AdventureRecord
    {
        public int schedule;
        public int rareNum;
        public int commonNum;
        public int money;
        public int plays;
    }

    public partial class GameServer
    {
        private Dictionary<string, Dictionary<string, AdventureRecord>> _adventure;

        private static readonly JsonSerializerOptions AdventureJson = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        private string AdventureFile => Path.Combine(DataDir, "adventure.json");

        /// <summary>The records of one account, by level id.</summary>
        private Dictionary<string, AdventureRecord> AdventureRecords(AccountRecord account)
        {
            if (_adventure == null)
            {
                _adventure = File.Exists(AdventureFile)
                    ? JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, AdventureRecord>>>(File.ReadAllText(AdventureFile), AdventureJson)
                    : new Dictionary<string, Dictionary<string, AdventureRecord>>();
            }
            string key = account.accId.ToString();
            if (!_adventure.TryGetValue(key, out var records))
            {
                _adventure[key] = records = new Dictionary<string, AdventureRecord>();
            }
            return records;
        }

        private void SaveAdventure()
        {
            File.WriteAllText(AdventureFile, JsonSerializer.Serialize(_adventure, AdventureJson), new UTF8Encoding(false));
        }

        /// <summary>The fields of a config table of the game (its .asset file).</summary>
        private JsonObject ConfigTable(string name)
        {
            string file = Path.Combine(FilesDir, "..", "SourcePackage", "storage", "data", "config_data", name + ".asset");
            return JsonNode.Parse(File.ReadAllText(file))["fields"] as JsonObject;
        }

        private List<JsonObject> AdventureLevels()
        {
            return ConfigTable("adventure_level_list_data")["Datas"].AsArray().Cast<JsonObject>().ToList();
        }

        private JsonObject AdventureEntry(AccountRecord account, int gameLevelId)
        {
            AdventureRecords(account).TryGetValue(gameLevelId.ToString(), out var r);
            r = r ?? new AdventureRecord();
            return new JsonObject
            {
                ["gameLevelId"] = gameLevelId, ["money"] = r.money, ["coin"] = 0, ["addExp"] = 0,
                ["exp"] = account.roles.exp, ["level"] = Math.Max(1, account.roles.level), ["hp"] = 0, ["ahp"] = 0,
                ["rareNum"] = r.rareNum, ["commonNum"] = r.commonNum, ["schedule"] = r.schedule,
            };
        }

        private JsonObject DoAdventureDataList(AccountRecord account)
        {
            var result = new JsonArray();
            foreach (var level in AdventureLevels())
            {
                result.Add(AdventureEntry(account, int.Parse(Str(level, "LevelId"))));
            }
            return new JsonObject { ["result"] = result };
        }

        /// <summary>A level may be played when its rare items needed are reached by the rare items taken on all levels.</summary>
        private JsonObject DoAdventurePlayGame(AccountRecord account, JsonObject msg)
        {
            string id = Str(msg, "gameId");
            var level = AdventureLevels().FirstOrDefault(l => Str(l, "Id") == id);
            if (level == null)
            {
                throw new CommandError(ErrorCode.CMD_EXCEPTION, "no level " + id);
            }
            int rare = AdventureRecords(account).Values.Sum(r => r.rareNum);
            if (rare < Int(level, "NeedRareItemNum"))
            {
                throw new CommandError(ErrorCode.CMD_EXCEPTION, "level " + id + " is locked: " + rare + " of " + Int(level, "NeedRareItemNum") + " rare items");
            }
            return new JsonObject { ["gameId"] = Int(level, "Id") };
        }

        /// <summary>Records a run: a better progress than the best grants the level's coins and exp for the part gained;
        /// the items taken count up to the level's totals.</summary>
        private JsonObject DoAdventureData(AccountRecord account, JsonObject msg)
        {
            int gameLevelId = Int(msg, "gameLevelId");
            var level = AdventureLevels().FirstOrDefault(l => Str(l, "LevelId") == gameLevelId.ToString());
            if (level == null)
            {
                throw new CommandError(ErrorCode.CMD_EXCEPTION, "no adventure level " + gameLevelId);
            }
            var records = AdventureRecords(account);
            if (!records.TryGetValue(gameLevelId.ToString(), out var r))
            {
                records[gameLevelId.ToString()] = r = new AdventureRecord();
            }
            int schedule = Math.Clamp(Int(msg, "schedule"), 0, 100);
            int coin = 0, addExp = 0;
            if (schedule > r.schedule)
            {
                coin = Int(level, "Coin") * schedule / 100 - Int(level, "Coin") * r.schedule / 100;
                addExp = Int(level, "Exp") * schedule / 100 - Int(level, "Exp") * r.schedule / 100;
                r.schedule = schedule;
            }
            r.rareNum = Math.Max(r.rareNum, Math.Min(Int(msg, "rareNum"), Int(level, "TotalRareItemNum")));
            r.commonNum = Math.Max(r.commonNum, Math.Min(Int(msg, "commonNum"), Int(level, "TotalCommonItemNum")));
            r.money += coin;
            account.money += coin;
            AddExp(account, addExp);
            _store.Save();
            SaveAdventure();
            JsonObject reply = AdventureEntry(account, gameLevelId);
            reply["coin"] = coin;
            reply["addExp"] = addExp;
            return reply;
        }

        /// <summary>Whether an adventure level has the id (its table Id, or LevelId when byLevelId).</summary>
        private bool IsAdventureLevel(string id, bool byLevelId)
        {
            return AdventureLevels().Any(l => Str(l, byLevelId ? "LevelId" : "Id") == id);
        }

        /// <summary>The replay GET request of an adventure level; false for another path or level.</summary>
        private bool ServeAdventureGet(HttpListenerContext context, string path, string query, string sessionId)
        {
            if (path != "/app/game/playGame" || !IsAdventureLevel(GetQueryParam(query, "gameId"), true))
            {
                return false;
            }
            int errCode = ErrorCode.OK;
            lock (_lock)
            {
                string gameId = GetQueryParam(query, "gameId");
                if (!string.IsNullOrEmpty(sessionId) && _sessions.TryGetValue(sessionId, out var session) && !string.IsNullOrEmpty(gameId))
                {
                    var records = AdventureRecords(_store.FindById(session.AccId));
                    if (!records.TryGetValue(gameId, out var r))
                    {
                        records[gameId] = r = new AdventureRecord();
                    }
                    r.plays++;
                    SaveAdventure();
                    WriteLog("GET " + path + " gameId=" + gameId + " -> play " + r.plays);
                }
                else
                {
                    errCode = ErrorCode.USER_SESSION_NULL;
                    WriteLog("GET " + path + " -> no session or gameId");
                }
            }
            WriteBytes(context.Response, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes("{\"errCode\":" + errCode + "}"));
            return true;
        }

        /// <summary>Exp within the player's level: reaching the level's NextLevelExp moves to the next one, while the table
        /// has one.</summary>
        private void AddExp(AccountRecord account, int exp)
        {
            var role = account.roles;
            role.level = Math.Max(1, role.level);
            role.exp += exp;
            var table = ConfigTable("player_level_data")["datas"].AsArray().Cast<JsonObject>().ToList();
            while (true)
            {
                var row = table.FirstOrDefault(l => Int(l, "Id") == role.level);
                if (row == null || role.exp < Int(row, "NextLevelExp") || !table.Any(l => Int(l, "Id") == role.level + 1))
                {
                    return;
                }
                role.exp -= Int(row, "NextLevelExp");
                role.level++;
            }
        }
    }
}
