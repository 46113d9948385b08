// Stand-in of the game's server (not rebuilt): shares and stamina. The shares' limits and rewards are the game's own
// table share_data, read once; each account's shares of the day and its stamina in <data folder>/share.json
// (ShareFile below), the revive points in the account's roles.relivePoint, and the day's counts of every row in roles.shareds (sent at
// login).
//   ShareMessage 10030     Script.Net.GetShareCallbackMessage {id, hp, point, count} (GameRequestModule; ShareItem): {id}
//                          a share of that share_data row counted for the day and its rewards given (202 stamina, 401
//                          revive points); CMD_EXCEPTION for an unknown row or past its DailyTimes (when above 0)
//   GetPowerMessage 10013  Script.Net.GetPowerCallbackMessage {hp, lastTime} (GameRequestModule; ProfileView after a
//                          stamina reward): the account's stamina; lastTime 0, as nothing here refills it over time
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public static class ShareCmd
    {
        public const int GetPowerMessage = 10013;
        public const int ShareMessage = 10030;
    }

    /// <summary>Layout of share.json: account ids as keys.</summary>
    public class ShareFile
    {
        public Dictionary<string, ShareRecord> accounts = new Dictionary<string, ShareRecord>();
    }

    public class ShareRecord
    {
        public int hp;
        /// <summary>The day (yyyy-MM-dd, UTC) that counts holds.</summary>
        public string day;
        /// <summary>The day's shares by share_data id.</summary>
        public Dictionary<string, int> counts = new Dictionary<string, int>();
    }

    public partial class GameServer
    {
        private string SharePath => Path.Combine(DataDir, "share.json");

        private ShareFile ReadShares()
        {
            return File.Exists(SharePath)
                ? JsonSerializer.Deserialize<ShareFile>(File.ReadAllText(SharePath, Encoding.UTF8), SocialJson) ?? new ShareFile()
                : new ShareFile();
        }

        private ShareRecord ShareRecordOf(ShareFile shares, AccountRecord account)
        {
            string key = account.accId.ToString();
            if (!shares.accounts.TryGetValue(key, out var record)) shares.accounts[key] = record = new ShareRecord();
            string today = DateTime.UtcNow.ToString("yyyy-MM-dd");
            if (record.day != today)
            {
                record.day = today;
                record.counts.Clear();
            }
            return record;
        }

        private JsonObject DoShareMessage(AccountRecord account, JsonObject msg)
        {
            int id = Int(msg, "id");
            var row = TableRows("share_data", "datas").Find(r => Int(r, "Id") == id);
            if (row == null) throw new CommandError(ErrorCode.CMD_EXCEPTION, "no share " + id);
            var shares = ReadShares();
            var record = ShareRecordOf(shares, account);
            record.counts.TryGetValue(id.ToString(), out int count);
            if (Int(row, "DailyTimes") > 0 && count >= Int(row, "DailyTimes"))
            {
                throw new CommandError(ErrorCode.CMD_EXCEPTION, "share " + id + " done " + count + " times today");
            }
            record.counts[id.ToString()] = ++count;
            foreach (var n in new[] { "1", "2" })
            {
                if (Int(row, "ShareRewardType" + n) == 202) record.hp += Int(row, "RewardAmount" + n);
                if (Int(row, "ShareRewardType" + n) == 401) account.roles.relivePoint += Int(row, "RewardAmount" + n);
            }
            WithSharesOfToday(account, record);
            _store.Save();
            AccountStore.WriteFile(SharePath, shares, SocialJson);
            return new JsonObject {["id"] = id, ["hp"] = record.hp, ["point"] = account.roles.relivePoint, ["count"] = count};
        }

        /// <summary>The account's roles with shareds set to every share_data id and its count of the day (the client
        /// only updates the ids it was given).</summary>
        private RoleRecord WithSharesOfToday(AccountRecord account, ShareRecord record = null)
        {
            record ??= ShareRecordOf(ReadShares(), account);
            account.roles.shareds = TableRows("share_data", "datas").Select(r => new[] { Int(r, "Id"), record.counts.TryGetValue(Int(r, "Id").ToString(), out int n) ? n : 0 }).ToArray();
            return account.roles;
        }

        private JsonObject DoGetPower(AccountRecord account)
        {
            return new JsonObject {["hp"] = ShareRecordOf(ReadShares(), account).hp, ["lastTime"] = 0};
        }
    }
}
