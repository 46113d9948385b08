// Stand-in of the game's server (not rebuilt): other players, likes, follows and message boards. Kept in
// <data folder>/social.json (SocialFile below), read at each command and rewritten after a change.
//   GetOtherPlayer 10006   Script.Net.GetOtherPlayerCallbackMessage {accId, roles, praise (1 when the caller likes
//                          them), num (their likes), fashion, pass, has (1 when the caller follows them), fans,
//                          favorites} (FriendModule; OtherPlayerPanel, OtherProfileView); ACCOUNT_NOT_EXIST else
//   Like 10004             Script.Net.LikePlayerCallbackMessage {accId, praise, num, fashion, pass}: {accId} liked by
//                          the caller, or the like taken back when given; NOT_ALLOW_PRAISE_SELF for oneself
//   GetLike 10005          Script.Net.GetLikeCallbackMessage {accId, num, praise, fashion, pass}: the caller's own likes
//   Follow 10020           Script.Net.FollowPlayerCallbackMessage {accId}: NOT_CONTACT_SELF for oneself,
//                          DUMPLICATE_CONTACT when already followed
//   CancelFollow 10021     the same reply; the follow taken back
//   GetFollowList 10022    Script.Net.FollowCallbackMessage {pageNo, pageSize, totalNum, datas: [{accId, nickName,
//   GetFuns 10023          icon, desc, hasF (1 when the caller follows them)}]}: whom the caller follows, who follows
//                          the caller
//   GetBoard 10007         Script.Net.BoardCallbackMessage {pageNo, pageSize, totalNum, datas: [{accId, nickName,
//                          idx, context, dttm}]} (AccountMsgView): {accId} that player's board, newest first
//   DelBoard 10008         the same reply, the caller's board: {idx: "1,2"} messages on the caller's own board removed
//   SendBoard 10009        the same reply, the board written on: {accId, msg}; BBS_EMPTY for an empty message,
//                          BBS_COUNT_OVERFLOW past MaxBoardMessageLength, ACCOUNT_NOT_ALLOW_BBS when the owner's
//                          board setting (roles.board, 1 allows) refuses others' messages
//   ProducerLevel 10025    Script.Net.ProducerLevelDataCallbackMessage {exp, level, point, playedNum, favoritesNum,
//                          votingNum, levelVotingNum, rank, isContractor, conDttm} (AccountModule; OtherProfileView):
//                          {accId} that player's creator level (roles.devLevel; the client counts from 1) and exp
//                          (devExp), likes, followers (favoritesNum), and the plays and likes (levelVotingNum) of
//                          the levels they uploaded
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServerStub
{
    public static class SocialCmd
    {
        public const int Like = 10004;
        public const int GetLike = 10005;
        public const int GetOtherPlayer = 10006;
        public const int GetBoard = 10007;
        public const int DelBoard = 10008;
        public const int SendBoard = 10009;
        public const int Follow = 10020;
        public const int CancelFollow = 10021;
        public const int GetFollowList = 10022;
        public const int GetFuns = 10023;
        public const int ProducerLevel = 10025;
    }

    public static class SocialError
    {
        public const int BBS_EMPTY = -10207;
        public const int BBS_COUNT_OVERFLOW = -10208;
        public const int ACCOUNT_NOT_ALLOW_BBS = -10209;
        public const int NOT_ALLOW_PRAISE_SELF = -10210;
        public const int NOT_CONTACT_SELF = -10211;
        public const int DUMPLICATE_CONTACT = -10212;
    }

    /// <summary>Layout of social.json: account ids as keys.</summary>
    public class SocialFile
    {
        /// <summary>Whom each account follows.</summary>
        public Dictionary<string, List<long>> follows = new Dictionary<string, List<long>>();
        /// <summary>Who likes each account.</summary>
        public Dictionary<string, List<long>> likes = new Dictionary<string, List<long>>();
        /// <summary>The messages on each account's board.</summary>
        public Dictionary<string, List<BoardRecord>> boards = new Dictionary<string, List<BoardRecord>>();
        public long nextIdx = 1;
    }

    public class BoardRecord
    {
        public long idx;
        /// <summary>The writer.</summary>
        public long accId;
        public string context;
        public string dttm;
    }

    public partial class GameServer
    {
        public const int MaxBoardMessageLength = 100;

        private static readonly JsonSerializerOptions SocialJson = new JsonSerializerOptions {IncludeFields = true, WriteIndented = true};

        private string SocialPath => Path.Combine(DataDir, "social.json");

        private SocialFile ReadSocial()
        {
            return File.Exists(SocialPath)
                ? JsonSerializer.Deserialize<SocialFile>(File.ReadAllText(SocialPath, Encoding.UTF8), SocialJson) ?? new SocialFile()
                : new SocialFile();
        }

        private void WriteSocial(SocialFile social)
        {
            File.WriteAllText(SocialPath, JsonSerializer.Serialize(social, SocialJson), new UTF8Encoding(false));
        }

        private static List<T> ListOf<T>(Dictionary<string, List<T>> map, long accId)
        {
            string key = accId.ToString();
            if (!map.TryGetValue(key, out var list) || list == null) map[key] = list = new List<T>();
            return list;
        }

        private AccountRecord OtherAccount(JsonObject msg)
        {
            var other = _store.FindById(Int(msg, "accId"));
            if (other == null) throw new CommandError(ErrorCode.ACCOUNT_NOT_EXIST, "no player " + Str(msg, "accId"));
            return other;
        }

        private JsonObject DoGetOtherPlayer(AccountRecord account, JsonObject msg)
        {
            var other = OtherAccount(msg);
            var social = ReadSocial();
            return new JsonObject
            {
                ["accId"] = other.accId,
                ["roles"] = RolesJson(other.roles),
                ["praise"] = ListOf(social.likes, other.accId).Contains(account.accId) ? 1 : 0,
                ["num"] = ListOf(social.likes, other.accId).Count,
                ["fashion"] = 0,
                ["pass"] = 0,
                ["has"] = ListOf(social.follows, account.accId).Contains(other.accId) ? 1 : 0,
                ["fans"] = Fans(social, other.accId),
                ["favorites"] = 0,
            };
        }

        private JsonObject DoLike(AccountRecord account, JsonObject msg)
        {
            var other = OtherAccount(msg);
            if (other == account) throw new CommandError(SocialError.NOT_ALLOW_PRAISE_SELF, "a player cannot like themselves");
            var social = ReadSocial();
            var likers = ListOf(social.likes, other.accId);
            if (!likers.Remove(account.accId)) likers.Add(account.accId);
            WriteSocial(social);
            return LikeJson(other.accId, likers.Contains(account.accId) ? 1 : 0, likers.Count);
        }

        private JsonObject DoGetLike(AccountRecord account)
        {
            return LikeJson(account.accId, 0, ListOf(ReadSocial().likes, account.accId).Count);
        }

        private static JsonObject LikeJson(long accId, int praise, int num)
        {
            return new JsonObject {["accId"] = accId, ["praise"] = praise, ["num"] = num, ["fashion"] = 0, ["pass"] = 0};
        }

        private JsonObject DoFollow(AccountRecord account, JsonObject msg, bool follow)
        {
            var other = OtherAccount(msg);
            if (other == account) throw new CommandError(SocialError.NOT_CONTACT_SELF, "a player cannot follow themselves");
            var social = ReadSocial();
            var followed = ListOf(social.follows, account.accId);
            if (follow && followed.Contains(other.accId))
                throw new CommandError(SocialError.DUMPLICATE_CONTACT, "already following " + other.accId);
            if (follow) followed.Add(other.accId); else followed.Remove(other.accId);
            WriteSocial(social);
            return new JsonObject {["accId"] = other.accId};
        }

        private JsonObject DoFollowList(AccountRecord account, JsonObject msg, bool fans)
        {
            var social = ReadSocial();
            var mine = ListOf(social.follows, account.accId);
            var ids = fans
                ? social.follows.Where(f => f.Value != null && f.Value.Contains(account.accId)).Select(f => long.Parse(f.Key)).ToList()
                : mine.ToList();
            var datas = new JsonArray();
            foreach (var id in Page(ids, msg))
            {
                var a = _store.FindById(id);
                if (a == null) continue;
                datas.Add(new JsonObject
                {
                    ["accId"] = a.accId, ["nickName"] = a.roles.nickName, ["icon"] = a.roles.icon, ["desc"] = a.roles.desc,
                    ["hasF"] = mine.Contains(a.accId) ? 1 : 0,
                });
            }
            return new JsonObject {["pageNo"] = Int(msg, "pageNo"), ["pageSize"] = Int(msg, "pageSize"), ["totalNum"] = ids.Count, ["datas"] = datas};
        }

        /// <summary>The page asked for (pageNo from 0 or 1 both start at the first), all when no page size is given.</summary>
        private static IEnumerable<T> Page<T>(List<T> items, JsonObject msg)
        {
            int size = Int(msg, "pageSize");
            return size <= 0 ? items : items.Skip(Math.Max(Int(msg, "pageNo") - 1, 0) * size).Take(size);
        }

        private JsonObject DoGetBoard(AccountRecord account, JsonObject msg)
        {
            return BoardJson(ReadSocial(), OtherAccount(msg).accId, msg);
        }

        private JsonObject DoDelBoard(AccountRecord account, JsonObject msg)
        {
            var social = ReadSocial();
            var ids = (Str(msg, "idx") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries);
            ListOf(social.boards, account.accId).RemoveAll(b => ids.Contains(b.idx.ToString()));
            WriteSocial(social);
            return BoardJson(social, account.accId, msg);
        }

        private JsonObject DoSendBoard(AccountRecord account, JsonObject msg)
        {
            var owner = OtherAccount(msg);
            string text = Str(msg, "msg");
            if (string.IsNullOrWhiteSpace(text)) throw new CommandError(SocialError.BBS_EMPTY, "the message is empty");
            if (text.Length > MaxBoardMessageLength)
                throw new CommandError(SocialError.BBS_COUNT_OVERFLOW, "message longer than " + MaxBoardMessageLength);
            if (owner != account && owner.roles.board != 1)
                throw new CommandError(SocialError.ACCOUNT_NOT_ALLOW_BBS, "player " + owner.accId + " takes no messages");
            var social = ReadSocial();
            ListOf(social.boards, owner.accId).Insert(0, new BoardRecord
            {
                idx = social.nextIdx++, accId = account.accId, context = text, dttm = DateTime.Now.ToString("yyyy-MM-dd HH:mm"),
            });
            WriteSocial(social);
            return BoardJson(social, owner.accId, msg);
        }

        private JsonObject BoardJson(SocialFile social, long owner, JsonObject msg)
        {
            var board = ListOf(social.boards, owner);
            var datas = new JsonArray();
            foreach (var b in Page(board, msg))
            {
                datas.Add(new JsonObject
                {
                    ["accId"] = b.accId, ["nickName"] = _store.FindById(b.accId)?.roles.nickName, ["idx"] = b.idx,
                    ["context"] = b.context, ["dttm"] = b.dttm,
                });
            }
            return new JsonObject {["pageNo"] = Int(msg, "pageNo"), ["pageSize"] = Int(msg, "pageSize"), ["totalNum"] = board.Count, ["datas"] = datas};
        }

        private static int Fans(SocialFile social, long accId)
        {
            return social.follows.Count(f => f.Value != null && f.Value.Contains(accId));
        }

        private JsonObject DoProducerLevel(JsonObject msg)
        {
            var other = OtherAccount(msg);
            var social = ReadSocial();
            var levels = Online.Levels.Where(l => l.accId == other.accId).ToList();
            return new JsonObject
            {
                ["exp"] = other.devExp, ["level"] = Math.Max(1, other.roles.devLevel), ["point"] = 0,
                ["playedNum"] = levels.Sum(l => l.gameNum), ["favoritesNum"] = Fans(social, other.accId),
                ["votingNum"] = ListOf(social.likes, other.accId).Count, ["levelVotingNum"] = levels.Sum(l => l.likes.Count), ["rank"] = 0,
                ["isContractor"] = other.roles.isContractor, ["conDttm"] = other.roles.conDttm,
            };
        }
    }
}
