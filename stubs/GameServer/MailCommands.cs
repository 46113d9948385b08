// Stand-in of the game's server (not rebuilt): the mailbox. Each account's mail is kept in <data folder>/mail.json,
// {"<accId>": [MailRecord…]}, read at each command and rewritten after a change; nothing in the stand-in writes new
// mail (the game's operators did), so mail comes from that file. A reward mail's PropIdStrs is "itemId:num,…" with the
// item ids of item_data: a coin (TypeID 101) or diamond (TypeID 201) item adds num to the balance when claimed, a role
// or clothes item (TypeID 1, 2) goes into the bag; other kinds are only taken off the mail.
//   MailList 10901  Script.Net.MailListCallbackMessage {PageNo, PageSize, TotalNum, datas: [{PropIdStrs, ExpireTime
//                   (milliseconds left), CreateTime (Unix milliseconds), Id, Message, Title, Status (0 unread, 1 read)}]}
//                   (MailModule; MailPanel and the main screen's badge); expired mail is left out
//   UseMail 10900   Script.Net.UseMaiCallBackMessage {Flat, Id} (MailModule; MailPanel): {id, oper} with MailPanel's
//                   codes, 0 read (Status 1), 1 claim (the rewards applied, the mail removed; Flat false for a mail
//                   without rewards), 2 delete (Flat false for a mail whose rewards are unclaimed); Flat false for an
//                   unknown or expired id
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public static class MailCmd
    {
        public const int UseMail = 10900;
        public const int MailList = 10901;
    }

    public class MailRecord
    {
        public int Id;
        public string Title;
        public string Message;
        public string PropIdStrs = "";
        public long CreateTime;
        /// <summary>When it expires, in Unix milliseconds; 0 never.</summary>
        public long ExpireAt;
        public int Status;
    }

    public partial class GameServer
    {
        private static readonly JsonSerializerOptions MailJson = new JsonSerializerOptions {IncludeFields = true, WriteIndented = true};

        private string MailFile => Path.Combine(DataDir, "mail.json");

        private Dictionary<string, List<MailRecord>> ReadMail()
        {
            if (!File.Exists(MailFile)) return new Dictionary<string, List<MailRecord>>();
            return JsonSerializer.Deserialize<Dictionary<string, List<MailRecord>>>(File.ReadAllText(MailFile, Encoding.UTF8), MailJson)
                   ?? new Dictionary<string, List<MailRecord>>();
        }

        /// <summary>The account's mail that has not expired.</summary>
        private List<MailRecord> LiveMail(Dictionary<string, List<MailRecord>> all, AccountRecord account, long now)
        {
            if (!all.TryGetValue(account.accId.ToString(), out var list) || list == null) return new List<MailRecord>();
            return list.FindAll(m => m.ExpireAt == 0 || m.ExpireAt > now);
        }

        private JsonObject DoMailList(AccountRecord account)
        {
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var datas = new JsonArray();
            foreach (var m in LiveMail(ReadMail(), account, now))
            {
                datas.Add(new JsonObject
                {
                    ["PropIdStrs"] = m.PropIdStrs ?? "",
                    ["ExpireTime"] = m.ExpireAt == 0 ? 0 : m.ExpireAt - now,
                    ["CreateTime"] = m.CreateTime,
                    ["Id"] = m.Id,
                    ["Message"] = m.Message ?? "",
                    ["Title"] = m.Title ?? "",
                    ["Status"] = m.Status,
                });
            }
            return new JsonObject {["PageNo"] = 1, ["PageSize"] = datas.Count, ["TotalNum"] = datas.Count, ["datas"] = datas};
        }

        private JsonObject DoUseMail(AccountRecord account, JsonObject msg)
        {
            int id = Int(msg, "id"), oper = Int(msg, "oper");
            var all = ReadMail();
            var mail = LiveMail(all, account, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()).Find(m => m.Id == id);
            bool rewards = !string.IsNullOrEmpty(mail?.PropIdStrs);
            bool done = mail != null && (oper == 0 || (oper == 1 && rewards) || (oper == 2 && !rewards));
            if (done)
            {
                if (oper == 0) mail.Status = 1;
                else all[account.accId.ToString()].Remove(mail);
                if (oper == 1) ClaimRewards(account, mail.PropIdStrs);
                File.WriteAllText(MailFile, JsonSerializer.Serialize(all, MailJson), new UTF8Encoding(false));
            }
            return new JsonObject {["Flat"] = done, ["Id"] = id};
        }

        private void ClaimRewards(AccountRecord account, string propIdStrs)
        {
            foreach (var pair in propIdStrs.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = pair.Split(':');
                int itemId = int.Parse(parts[0]), num = int.Parse(parts[1]);
                var item = TableRows("item_data", "datas").Find(r => Int(r, "Id") == itemId);
                switch (Int(item, "TypeID"))
                {
                    case 101: account.money += num; break;
                    case 201: account.cash += num; break;
                    case 1:
                    case 2:
                        if (!account.items.Contains(itemId)) account.items.Add(itemId);
                        break;
                }
            }
            _store.Save();
        }
    }
}
