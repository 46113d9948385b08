// Stand-in of the game's server (not rebuilt): the daily stage. Each reply's "message" has the shape the client's
// handler parses (all in Script.UI.DailyStagePanel):
//   DailyStageList 10850      Script.Net.GetDailyStageCallbackMessage (OnRecvDailyStage): the day's set, the first
//                             SetSize published levels of the online level store (OnlineLevelJson), the tries of the
//                             day and those used, the set's levels passed today, and the reward state as the panel
//                             reads it (receive 0: levels left, 1: to be claimed, 2: claimed)
//   DailyStageStart 10852     Script.Net.DailyStageStartCallbackMessage (OnRecvDailyStageStart): spends one try of the
//                             day and answers the tries left; refused when none is left
//   DailyStageComplete 10853  Script.Net.DailyStageCompleteCallbackMessage (OnRecvDailyStageComplete): records a level
//                             of the day's set as passed; answers the set's levels passed today
//   DailyStageReward 10854    Script.Net.DailyStageRewardCallbackMessage (OnRecvDailyStageReward): once all the day's
//                             set is passed, grants the reward once (status 1, with the coins and exp, the role's new
//                             exp and level); status 2 when already claimed, 0 while levels are left
// The tries and the reward of a day are this stand-in's own (TryTime, RewardCoin, RewardExp); each account's day is
// kept in daily.json beside accounts.json and starts afresh on a new day (UTC).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public static class DailyStageCmd
    {
        public const int DailyStageList = 10850;
        public const int DailyStageStart = 10852;
        public const int DailyStageComplete = 10853;
        public const int DailyStageReward = 10854;
    }

    /// <summary>A player's daily stage on one day: tries used, levels of the set passed, whether the reward is claimed.</summary>
    public class DailyStageRecord
    {
        public string day;
        public int used;
        public List<long> passed = new List<long>();
        public bool received;
    }

    public partial class GameServer
    {
        private const int SetSize = 3, TryTime = 5, RewardCoin = 50, RewardExp = 100;

        private Dictionary<string, DailyStageRecord> _daily;

        private string DailyFile => Path.Combine(DataDir, "daily.json");

        /// <summary>The account's record of today, a new one when the kept one is of another day.</summary>
        private DailyStageRecord DailyRecord(AccountRecord account)
        {
            if (_daily == null)
            {
                _daily = File.Exists(DailyFile)
                    ? JsonSerializer.Deserialize<Dictionary<string, DailyStageRecord>>(File.ReadAllText(DailyFile), AdventureJson)
                    : new Dictionary<string, DailyStageRecord>();
            }
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            string key = account.accId.ToString();
            if (!_daily.TryGetValue(key, out var r) || r.day != today)
            {
                _daily[key] = r = new DailyStageRecord { day = today };
            }
            return r;
        }

        private void SaveDaily()
        {
            AccountStore.WriteFile(DailyFile, _daily, AdventureJson);
        }

        private List<OnlineLevel> DailySet()
        {
            return Online.Levels.Where(l => l.status == 0).OrderBy(l => l.id).Take(SetSize).ToList();
        }

        private JsonArray DailyPassed(DailyStageRecord r)
        {
            return new JsonArray(r.passed.Select(id => (JsonNode)id).ToArray());
        }

        private JsonObject DoDailyStageList(AccountRecord account)
        {
            var r = DailyRecord(account);
            var set = DailySet();
            int receive = r.received ? 2 : set.Count > 0 && set.All(l => r.passed.Contains(l.id)) ? 1 : 0;
            return new JsonObject
            {
                ["tryTime"] = TryTime, ["useTryTime"] = r.used, ["receive"] = receive, ["money"] = RewardCoin,
                ["experience"] = RewardExp, ["propId"] = 0, ["passGameLevelId"] = DailyPassed(r),
                ["datas"] = new JsonArray(set.Select(l => (JsonNode)OnlineLevelJson(l, account)).ToArray()),
            };
        }

        private JsonObject DoDailyStageStart(AccountRecord account)
        {
            var r = DailyRecord(account);
            if (r.used >= TryTime)
            {
                throw new CommandError(ErrorCode.CMD_EXCEPTION, "no tries left today");
            }
            r.used++;
            SaveDaily();
            return new JsonObject { ["time"] = TryTime - r.used };
        }

        private JsonObject DoDailyStageComplete(AccountRecord account, JsonObject msg)
        {
            var r = DailyRecord(account);
            long id = Long(msg, "gameLevelId");
            if (!DailySet().Any(l => l.id == id))
            {
                throw new CommandError(ErrorCode.CMD_EXCEPTION, "level " + id + " is not in today's set");
            }
            if (!r.passed.Contains(id))
            {
                r.passed.Add(id);
                SaveDaily();
            }
            return new JsonObject { ["passGameLevelId"] = DailyPassed(r) };
        }

        private JsonObject DoDailyStageReward(AccountRecord account)
        {
            var r = DailyRecord(account);
            var set = DailySet();
            if (r.received)
            {
                return new JsonObject { ["status"] = 2 };
            }
            if (set.Count == 0 || !set.All(l => r.passed.Contains(l.id)))
            {
                return new JsonObject { ["status"] = 0 };
            }
            r.received = true;
            account.money += RewardCoin;
            AddExp(account, RewardExp);
            _store.Save();
            SaveDaily();
            return new JsonObject
            {
                ["status"] = 1, ["money"] = account.money, ["coin"] = RewardCoin, ["addExp"] = RewardExp,
                ["exp"] = account.roles.exp, ["level"] = account.roles.level, ["hp"] = 0,
            };
        }
    }
}
