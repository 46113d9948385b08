// Stand-in of the game's server (not rebuilt): the activities. The login rewards are the game's own table
// login_reward_data (a row a day, by Days: RewardId an item_data id, Num); each account's claims in
// <data folder>/activity.json (ActivityFile below). A claimed coin (TypeID 101) or diamond (TypeID 201) item adds to
// the balance, as ActivityRewardPanel shows it.
//   ActivityList 10950            Script.Net.ActivityListMessage {list} (ActivityPanel): both activities, 1 login, 2 mystical
//   LoginActivityData 10951       Script.Net.LoginActivityDataCallbackMessage {maxDays, flat, days, time}
//                                 (LoginRewardPanel): flat when today is unclaimed and a day is left; days claimed so far
//   LoginActivityReceive 10953    Script.Net.LoginActivityReceiveCallbackMessage {flat, list} (LoginRewardPanel,
//                                 ActivityRewardPanel): the next day's row claimed, list [[RewardId, Num]]; flat false
//                                 and nothing given when today is claimed or no day is left
//   MysticalActivityData 10952    Script.Net.MysticalActivityDataCallbackMessage {flat, time} (MysticalRewardPanel):
//                                 flat when the pack is ready, else time the seconds until it is
//   MysticalActivityReceive 10954 Script.Net.MysticalActivityReceiveCallbackMessage {flat, list, time}: the pack
//                                 (MysticalPack, no table holds it) given when ready, and the next one in
//                                 MysticalIntervalSeconds; flat false and nothing given before
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public static class ActivityCmd
    {
        public const int ActivityList = 10950;
        public const int LoginActivityData = 10951;
        public const int MysticalActivityData = 10952;
        public const int LoginActivityReceive = 10953;
        public const int MysticalActivityReceive = 10954;
    }

    /// <summary>Layout of activity.json: account ids as keys.</summary>
    public class ActivityFile
    {
        public Dictionary<string, ActivityRecord> accounts = new Dictionary<string, ActivityRecord>();
    }

    public class ActivityRecord
    {
        public int loginDays;
        /// <summary>The day (yyyy-MM-dd, UTC) of the last login reward claimed.</summary>
        public string lastClaimDay;
        /// <summary>When the next mystical pack is ready (Unix seconds).</summary>
        public long mysticalReady;
    }

    public partial class GameServer
    {
        public const int MysticalIntervalSeconds = 4 * 3600;

        /// <summary>The mystical pack: item_data id and number (20 coins).</summary>
        public static readonly int[] MysticalPack = { 600001, 20 };

        private string ActivityPath => Path.Combine(DataDir, "activity.json");

        private JsonObject DoActivity(AccountRecord account, int cmd)
        {
            var file = File.Exists(ActivityPath)
                ? JsonSerializer.Deserialize<ActivityFile>(File.ReadAllText(ActivityPath, Encoding.UTF8), SocialJson) ?? new ActivityFile()
                : new ActivityFile();
            if (!file.accounts.TryGetValue(account.accId.ToString(), out var record)) file.accounts[account.accId.ToString()] = record = new ActivityRecord();
            var rows = TableRows("login_reward_data", "datas");
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            bool loginOpen = record.lastClaimDay != today && record.loginDays < rows.Count;
            bool mysticalOpen = now >= record.mysticalReady;
            int[] reward = null;
            if (cmd == ActivityCmd.LoginActivityReceive && loginOpen)
            {
                var row = rows.Find(r => Int(r, "Days") == record.loginDays + 1);
                reward = new[] { Int(row, "RewardId"), Int(row, "Num") };
                record.loginDays++;
                record.lastClaimDay = today;
            }
            if (cmd == ActivityCmd.MysticalActivityReceive && mysticalOpen)
            {
                reward = MysticalPack;
                record.mysticalReady = now + MysticalIntervalSeconds;
            }
            if (reward != null)
            {
                var item = TableRows("item_data", "datas").Find(r => Int(r, "Id") == reward[0]);
                if (Int(item, "TypeID") == 101) account.money += reward[1];
                if (Int(item, "TypeID") == 201) account.cash += reward[1];
                _store.Save();
                AccountStore.WriteFile(ActivityPath, file, SocialJson);
            }
            var list = reward == null ? new JsonArray() : new JsonArray(new JsonArray(reward[0], reward[1]));
            switch (cmd)
            {
                case ActivityCmd.ActivityList: return new JsonObject {["list"] = new JsonArray(1, 2)};
                case ActivityCmd.LoginActivityData: return new JsonObject {["maxDays"] = rows.Count, ["flat"] = loginOpen, ["days"] = record.loginDays, ["time"] = 0};
                case ActivityCmd.LoginActivityReceive: return new JsonObject {["flat"] = reward != null, ["list"] = list};
                case ActivityCmd.MysticalActivityData: return new JsonObject {["flat"] = mysticalOpen, ["time"] = mysticalOpen ? 0 : record.mysticalReady - now};
                default: return new JsonObject {["flat"] = reward != null, ["list"] = list, ["time"] = record.mysticalReady - now};
            }
        }
    }
}
