// Stand-in of the game's server (not rebuilt): the JSON commands of the account jobs. Each reply's "message" has the
// shape the client's callback for that command parses (field names and types from the client's classes):
//   Login 10000         Script.Net.LoginCallbackMessage (AccountModule.ProcessMessage)
//   Register 10001      Script.Net.RegisterCallbackMessage (RegisterRequest.ProcessMessage)
//   Logout 10002        no client handler; {accId}
//   UpdatePlayerData    JObject read by AccountModule.OnUpdatePlayerSuccess: the changed keys among
//     10003             nickName, icon, roleImg (an owned role or the default), desc, board (roleEquip too), with their stored values
//   HeartSync 10015     ignored by SystemModule; {accId, time}
//   PhoneCode 10016     Script.Net.TelephoneValidateCallbackMessage {phone, expire} (RegisterPhonePanel)
//   EmailCode 10017     Script.Net.EmailValidateCallbackMessage {email, expire} (RegisterEmailPanel)
//   BindPhone 10040     Script.Net.BindTelephoneCallbackMessage {phone}
//   BindEmail 10041     Script.Net.BindEmailCallbackMessage {email}
//   ShopItemList 10701  Script.Net.ShopItemListCallbackMessage {type, money, cash, equips} (ShopModule, sent on login)
// Every command but Login, Register, PhoneCode and EmailCode needs the session id issued at login
// (";jsessionid=" on the URL); without a live one the reply is USER_SESSION_NULL.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Security.Cryptography;

namespace GameServerStub
{
    public partial class GameServer
    {
        public const int MaxAccountNameLength = 32;
        /// <summary>Nickname weight limit, as the client's NickNamePanel counts it (InputLimitTool(16): a Chinese
        /// character weighs 2).</summary>
        public const int MaxNickNameWeight = 16;
        public const int MaxSignatureLength = 100;

        /// <summary>Handles one body POSTed to /app/client and returns the reply JSON.</summary>
        public string HandleCommand(string body, string sessionId)
        {
            JsonObject request;
            try
            {
                request = JsonNode.Parse(body) as JsonObject;
            }
            catch (JsonException)
            {
                request = null;
            }
            if (request == null)
            {
                WriteLog("unreadable command body: " + Shorten(body));
                return Reply(0, ErrorCode.SYSTEM_EXCEPTION, "request is not a JSON object", null);
            }
            int cmd = Int(request, "cmd");
            var message = request["message"] as JsonObject ?? new JsonObject();
            try
            {
                JsonObject result;
                lock (_lock)
                {
                    result = Dispatch(cmd, message, sessionId);
                }
                WriteLog("cmd " + cmd + " " + CmdName(cmd) + " " + Describe(message) + " -> ok");
                return Reply(cmd, ErrorCode.OK, null, result);
            }
            catch (CommandError e)
            {
                WriteLog("cmd " + cmd + " " + CmdName(cmd) + " " + Describe(message) + " -> " + e.Code + " " + e.Message);
                return Reply(cmd, e.Code, e.Message, null);
            }
            catch (Exception e)
            {
                WriteLog("cmd " + cmd + " failed: " + e);
                return Reply(cmd, ErrorCode.SYSTEM_EXCEPTION, e.Message, null);
            }
        }

        private JsonObject Dispatch(int cmd, JsonObject msg, string sessionId)
        {
            switch (cmd)
            {
                case Cmd.Login: return DoLogin(msg);
                case Cmd.Register: return DoRegister(msg);
                case Cmd.PhoneCode: return DoSendCode(msg, false);
                case Cmd.EmailCode: return DoSendCode(msg, true);
                case Cmd.Logout: return DoLogout(RequireSession(sessionId), sessionId);
                case Cmd.UpdatePlayerData: return DoUpdatePlayer(RequireSession(sessionId), msg);
                case Cmd.HeartSync: return DoHeartSync(RequireSession(sessionId));
                case Cmd.ShopItemList: return DoShopItemList(RequireSession(sessionId), msg);
                case ShopCmd.ShopRoleBuy: return DoShopRoleBuy(RequireSession(sessionId), msg);
                case ShopCmd.ShopRoleSave: return DoShopRoleSave(RequireSession(sessionId), msg);
                case MailCmd.MailList: return DoMailList(RequireSession(sessionId));
                case MailCmd.UseMail: return DoUseMail(RequireSession(sessionId), msg);
                case SocialCmd.GetOtherPlayer: return DoGetOtherPlayer(RequireSession(sessionId), msg);
                case SocialCmd.Like: return DoLike(RequireSession(sessionId), msg);
                case SocialCmd.GetLike: return DoGetLike(RequireSession(sessionId));
                case SocialCmd.Follow: return DoFollow(RequireSession(sessionId), msg, true);
                case SocialCmd.CancelFollow: return DoFollow(RequireSession(sessionId), msg, false);
                case SocialCmd.GetFollowList: return DoFollowList(RequireSession(sessionId), msg, false);
                case SocialCmd.GetFuns: return DoFollowList(RequireSession(sessionId), msg, true);
                case SocialCmd.GetBoard: return DoGetBoard(RequireSession(sessionId), msg);
                case SocialCmd.DelBoard: return DoDelBoard(RequireSession(sessionId), msg);
                case SocialCmd.SendBoard: return DoSendBoard(RequireSession(sessionId), msg);
                case SocialCmd.ProducerLevel: RequireSession(sessionId); return DoProducerLevel(msg);
                case Cmd.BindPhone: return DoBind(RequireSession(sessionId), msg, false);
                case Cmd.BindEmail: return DoBind(RequireSession(sessionId), msg, true);
                case Cmd.AccountActivity: return DoAccountActivity(RequireSession(sessionId), msg);
                case AdventureCmd.AdventureDataList: return DoAdventureDataList(RequireSession(sessionId));
                case AdventureCmd.AdventureData: return DoAdventureData(RequireSession(sessionId), msg);
                case ReviveCmd.ReviveMessage: return DoRevive(RequireSession(sessionId), msg);
                case DailyStageCmd.DailyStageList: return DoDailyStageList(RequireSession(sessionId));
                case DailyStageCmd.DailyStageStart: return DoDailyStageStart(RequireSession(sessionId));
                case DailyStageCmd.DailyStageComplete: return DoDailyStageComplete(RequireSession(sessionId), msg);
                case DailyStageCmd.DailyStageReward: return DoDailyStageReward(RequireSession(sessionId));
                case Cmd.RemoteLevel1:
                case Cmd.RemoteLevel2: return DoRemoteLevel(RequireSession(sessionId), msg);
                case Cmd.RemotePushLevel: return DoPushLevel(RequireSession(sessionId));
                case Cmd.RemoteLevelAddress: RequireSession(sessionId); return DoLevelAddress(msg);
                case Cmd.MusicResource: RequireSession(sessionId); return DoMusicResource(msg);
                case Cmd.Praise: return DoPraise(RequireSession(sessionId), msg);
                case Cmd.RemoteLevelTag:
                case Cmd.DeleteLevelTag:
                case Cmd.GetLevelTag: return DoTag(RequireSession(sessionId), msg, cmd);
                case Cmd.RemoteLevelHotTag: RequireSession(sessionId); return DoHotTag();
                case Cmd.PlayGame:
                    return IsAdventureLevel(Str(msg, "gameId"), false) ? DoAdventurePlayGame(RequireSession(sessionId), msg) : DoPlayOnline(RequireSession(sessionId), msg);
                case Cmd.LevelProgress: return DoLevelProgress(RequireSession(sessionId), msg);
                case MusicCmd.AddFavoriteRes: return DoFavorite(RequireSession(sessionId), msg, true);
                case MusicCmd.RemoveFavoriteRes: return DoFavorite(RequireSession(sessionId), msg, false);
                case MusicCmd.SearchMusic: return DoSearchMusic(RequireSession(sessionId), msg);
                case MusicCmd.FavoriteResList: return DoFavoriteList(RequireSession(sessionId), msg);
                case PlayerShopCmd.PlayerShopItemList: return DoPlayerShopItemList(RequireSession(sessionId), msg);
                case PlayerShopCmd.PlayerShopMineList: return DoPlayerShopMineList(RequireSession(sessionId));
                case PlayerShopCmd.PlayerShopBuy: return DoPlayerShopBuy(RequireSession(sessionId), msg);
                case PlayerShopCmd.PlayerShopWithdraw: return DoPlayerShopWithdraw(RequireSession(sessionId), msg);
                case ShareCmd.ShareMessage: return DoShareMessage(RequireSession(sessionId), msg);
                case ShareCmd.GetPowerMessage: return DoGetPower(RequireSession(sessionId));
                case ActivityCmd.ActivityList:
                case ActivityCmd.LoginActivityData:
                case ActivityCmd.MysticalActivityData:
                case ActivityCmd.LoginActivityReceive:
                case ActivityCmd.MysticalActivityReceive: return DoActivity(RequireSession(sessionId), cmd);
                default:
                    throw new CommandError(ErrorCode.CMD_EXCEPTION, "unknown command " + cmd + " (not carried out by the stand-in server)");
            }
        }

        // ---- account commands -------------------------------------------------------------------------------------

        private JsonObject DoLogin(JsonObject msg)
        {
            int type = Int(msg, "type");
            string password = Str(msg, "password");
            AccountRecord account;
            switch (type)
            {
                case LoginType.Guest:
                {
                    // A guest is known by its device: accName when the client sends one, else the device info ("mac").
                    string key = NonEmpty(Str(msg, "accName")) ?? NonEmpty(Str(msg, "mac")) ?? "guest";
                    account = _store.FindByGuestKey(key);
                    if (account == null)
                    {
                        account = _store.Create(null, null, null, null, key);
                        WriteLog("guest account " + account.accId + " created for device key \"" + key + "\"");
                    }
                    break;
                }
                case LoginType.Registered:
                case LoginType.Telephone:
                case LoginType.Email:
                {
                    string name = type == LoginType.Telephone ? NonEmpty(Str(msg, "phone")) ?? Str(msg, "accName")
                        : type == LoginType.Email ? NonEmpty(Str(msg, "email")) ?? Str(msg, "accName")
                        : Str(msg, "accName");
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        throw new CommandError(ErrorCode.ACCOUNT_EMPTY, "account is empty");
                    }
                    // The login panel's default (no type picked) is a Telephone login with whatever was typed, so a
                    // phone or e-mail login also finds an account by its account name.
                    account = type == LoginType.Telephone ? _store.FindByPhone(name) ?? _store.FindByName(name)
                        : type == LoginType.Email ? _store.FindByEmail(name) ?? _store.FindByName(name)
                        : _store.FindByName(name);
                    if (account == null)
                    {
                        throw new CommandError(ErrorCode.ACCOUNT_NOT_EXIST, "account does not exist");
                    }
                    if (!AccountStore.CheckPassword(account, password))
                    {
                        throw new CommandError(ErrorCode.PASSWORD_ERROR, "wrong password");
                    }
                    break;
                }
                default:
                    throw new CommandError(ErrorCode.CMD_EXCEPTION,
                        "login type " + type + " (third-party platform) is not carried out by the stand-in server");
            }

            string sessionId = NewId(16);
            var session = new Session {AccId = account.accId, Token = NewId(16), CreatedUtc = DateTime.UtcNow};
            _sessions[sessionId] = session;
            account.lastLoginUtc = DateTime.UtcNow;
            _store.Save();

            var reply = new JsonObject
            {
                ["accName"] = account.accName,
                ["openid"] = null,
                ["accId"] = account.accId,
                ["cash"] = account.cash,
                ["money"] = account.money,
                ["token"] = session.Token,
                ["upURL"] = BaseUrl + "app/",
                ["downURL"] = BaseUrl + "files/",
                ["jsessionid"] = sessionId,
                ["aSkin"] = null,
                ["bSkin"] = null,
                ["phone"] = account.phone,
                ["email"] = account.email,
                ["cert"] = Cert(account),
                ["activity"] = 0, // AccountActivityType.Activated
                ["roles"] = RolesJson(WithSharesOfToday(account)),
                ["refresh_token"] = null,
                ["expires_in"] = 0,
            };
            return reply;
        }

        private JsonObject DoRegister(JsonObject msg)
        {
            int type = Int(msg, "type");
            if (type == 0) type = RegisterType.Account;
            string password = Str(msg, "password");
            if (string.IsNullOrEmpty(password))
            {
                throw new CommandError(ErrorCode.PASSWORD_ERROR, "password is empty");
            }
            AccountRecord account;
            switch (type)
            {
                case RegisterType.Account:
                {
                    string accName = Str(msg, "accName");
                    CheckAccountName(accName);
                    if (_store.FindByName(accName) != null)
                    {
                        throw new CommandError(ErrorCode.ACCOUNT_EXIST, "account already exists");
                    }
                    account = _store.Create(accName, password, null, null, null);
                    break;
                }
                case RegisterType.Telephone:
                {
                    string phone = NonEmpty(Str(msg, "phone")) ?? Str(msg, "accName");
                    CheckPhone(phone);
                    if (_store.FindByPhone(phone) != null || _store.FindByName(phone) != null)
                    {
                        throw new CommandError(ErrorCode.ACCOUNT_EXIST, "phone number already registered");
                    }
                    TakeCode("phone:" + phone, Str(msg, "code"));
                    account = _store.Create(phone, password, phone, null, null);
                    break;
                }
                case RegisterType.Email:
                {
                    string email = NonEmpty(Str(msg, "email")) ?? Str(msg, "accName");
                    CheckEmail(email);
                    if (_store.FindByEmail(email) != null || _store.FindByName(email) != null)
                    {
                        throw new CommandError(ErrorCode.ACCOUNT_EXIST, "e-mail address already registered");
                    }
                    TakeCode("email:" + NormalizeEmail(email), Str(msg, "code"));
                    account = _store.Create(email, password, null, email, null);
                    break;
                }
                default:
                    throw new CommandError(ErrorCode.ACCOUNT_TYPE_ERROR, "unknown register type " + type);
            }
            _store.Save();
            WriteLog("account " + account.accId + " \"" + account.accName + "\" registered");

            return new JsonObject
            {
                ["accName"] = account.accName,
                ["accId"] = account.accId,
                ["token"] = null, // registering does not log in: the client logs in next
                ["upURL"] = BaseUrl + "app/",
                ["downURL"] = BaseUrl + "files/",
                ["aSkin"] = null,
                ["bSkin"] = null,
                ["phone"] = account.phone,
                ["email"] = account.email,
                ["cert"] = Cert(account),
                ["roles"] = RolesJson(account.roles),
            };
        }

        /// <summary>PhoneCode / EmailCode: issues a code, keeps it, logs it (standing in for the SMS or e-mail).</summary>
        private JsonObject DoSendCode(JsonObject msg, bool email)
        {
            string target = email ? Str(msg, "email") : Str(msg, "phone");
            if (email) CheckEmail(target); else CheckPhone(target);
            bool used = email
                ? _store.FindByEmail(target) != null || _store.FindByName(target) != null
                : _store.FindByPhone(target) != null || _store.FindByName(target) != null;
            if (used)
            {
                throw new CommandError(ErrorCode.ACCOUNT_EXIST,
                    (email ? "e-mail address" : "phone number") + " already registered");
            }
            string code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            string key = email ? "email:" + NormalizeEmail(target) : "phone:" + target;
            _codes[key] = new IssuedCode {Code = code, ExpiresUtc = DateTime.UtcNow + CodeLifetime};
            WriteLog("verification code for " + (email ? "e-mail " : "phone ") + target + ": " + code);
            return email
                ? new JsonObject {["email"] = target, ["expire"] = CodeResendSeconds}
                : new JsonObject {["phone"] = target, ["expire"] = CodeResendSeconds};
        }

        private JsonObject DoLogout(AccountRecord account, string sessionId)
        {
            _sessions.Remove(sessionId);
            return new JsonObject {["accId"] = account.accId};
        }

        /// <summary>
        /// UpdatePlayerMessage sends only the fields being changed (icon, roleImg, nickName, desc, roleEquip);
        /// SetPlayerBoardMessage, under the same id, sends {board}. All are checked before any is applied.
        /// </summary>
        private JsonObject DoUpdatePlayer(AccountRecord account, JsonObject msg)
        {
            var roles = account.roles;
            var reply = new JsonObject();

            string nickName = null, icon = null, roleImg = null, desc = null, roleEquip = null;
            int? board = null;
            if (msg.ContainsKey("nickName"))
            {
                nickName = Str(msg, "nickName") ?? "";
                CheckNickName(nickName);
                if (_store.FindByNickName(nickName, account.accId) != null)
                {
                    throw new CommandError(ErrorCode.ACCOUNT_EXIST, "nickname already taken");
                }
            }
            if (msg.ContainsKey("icon"))
            {
                icon = Str(msg, "icon");
                if (!IsDigits(icon)) throw new CommandError(ErrorCode.CMD_EXCEPTION, "icon must be a portrait id");
            }
            if (msg.ContainsKey("roleImg"))
            {
                roleImg = Str(msg, "roleImg");
                if (!IsDigits(roleImg)) throw new CommandError(ErrorCode.CMD_EXCEPTION, "roleImg must be a role id");
                if (roleImg != NewPlayerRoleImg && roleImg != DefaultRole.ToString() && !account.items.Contains(int.Parse(roleImg)))
                    throw new CommandError(ShopError.NO_THIS_GOODS, "role " + roleImg + " is not owned");
            }
            if (msg.ContainsKey("desc"))
            {
                desc = Str(msg, "desc") ?? "";
                if (desc.Length > MaxSignatureLength)
                {
                    throw new CommandError(ErrorCode.INTRO_COUNT_OVERFLOW, "signature longer than " + MaxSignatureLength);
                }
            }
            if (msg.ContainsKey("roleEquip"))
            {
                roleEquip = Str(msg, "roleEquip") ?? "";
                foreach (var id in roleEquip.Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!int.TryParse(id, out _))
                        throw new CommandError(ErrorCode.CMD_EXCEPTION, "roleEquip must be comma-separated item ids");
                }
            }
            if (msg.ContainsKey("board"))
            {
                board = Int(msg, "board");
            }

            if (nickName != null) { roles.nickName = nickName; reply["nickName"] = roles.nickName; }
            if (icon != null) { roles.icon = icon; reply["icon"] = roles.icon; }
            if (roleImg != null) { roles.roleImg = roleImg; reply["roleImg"] = roles.roleImg; }
            if (desc != null) { roles.desc = desc; reply["desc"] = roles.desc; }
            if (roleEquip != null) { roles.roleEquip = roleEquip; reply["roleEquip"] = roles.roleEquip; }
            if (board != null) { roles.board = board.Value; reply["board"] = roles.board; }
            _store.Save();
            return reply;
        }

        private JsonObject DoHeartSync(AccountRecord account)
        {
            return new JsonObject {["accId"] = account.accId, ["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds()};
        }

        /// <summary>ShopItemList: the player's bag ("equips", comma-separated item ids) and currencies.</summary>
        private JsonObject DoShopItemList(AccountRecord account, JsonObject msg)
        {
            return new JsonObject
            {
                ["type"] = Int(msg, "type"),
                ["money"] = account.money,
                ["cash"] = account.cash,
                ["equips"] = string.Join(",", account.items),
            };
        }

        /// <summary>BindPhone / BindEmail {phone|email, code, password}: attaches a verified number or address to the
        /// logged-in account. An account with a password must give it; one without (a guest) gets it set.</summary>
        private JsonObject DoBind(AccountRecord account, JsonObject msg, bool email)
        {
            string target = email ? Str(msg, "email") : Str(msg, "phone");
            if (email) CheckEmail(target); else CheckPhone(target);
            var other = email ? _store.FindByEmail(target) : _store.FindByPhone(target);
            var named = _store.FindByName(target);
            if ((other != null && other != account) || (named != null && named != account))
            {
                throw new CommandError(ErrorCode.ACCOUNT_EXIST,
                    (email ? "e-mail address" : "phone number") + " already registered");
            }
            string password = Str(msg, "password");
            if (AccountStore.HasPassword(account))
            {
                if (!AccountStore.CheckPassword(account, password))
                    throw new CommandError(ErrorCode.PASSWORD_ERROR, "wrong password");
            }
            else if (string.IsNullOrEmpty(password))
            {
                throw new CommandError(ErrorCode.PASSWORD_ERROR, "password is empty");
            }
            TakeCode(email ? "email:" + NormalizeEmail(target) : "phone:" + target, Str(msg, "code"));
            if (!AccountStore.HasPassword(account))
            {
                AccountStore.SetPassword(account, password);
            }
            if (email) account.email = target; else account.phone = target;
            _store.Save();
            return email ? new JsonObject {["email"] = account.email} : new JsonObject {["phone"] = account.phone};
        }

        // ---- helpers ------------------------------------------------------------------------------------------------

        private AccountRecord RequireSession(string sessionId)
        {
            if (!string.IsNullOrEmpty(sessionId) && _sessions.TryGetValue(sessionId, out var session))
            {
                var account = _store.FindById(session.AccId);
                if (account != null)
                {
                    return account;
                }
            }
            throw new CommandError(ErrorCode.USER_SESSION_NULL, "no session: log in first");
        }

        private void TakeCode(string key, string code)
        {
            if (string.IsNullOrWhiteSpace(code) || !_codes.TryGetValue(key, out var issued) ||
                issued.ExpiresUtc <= DateTime.UtcNow || issued.Code != code.Trim())
            {
                throw new CommandError(ErrorCode.TOKEN_NULL, "verification code missing, wrong or expired");
            }
            _codes.Remove(key);
        }

        private static JsonObject RolesJson(RoleRecord r)
        {
            var shareds = new JsonArray();
            if (r.shareds != null)
            {
                foreach (var pair in r.shareds)
                {
                    var p = new JsonArray();
                    foreach (var v in pair) p.Add(v);
                    shareds.Add(p);
                }
            }
            var redpoint = new JsonArray();
            if (r.redpoint != null)
            {
                foreach (var v in r.redpoint) redpoint.Add(v);
            }
            return new JsonObject
            {
                ["icon"] = r.icon,
                ["roleImg"] = r.roleImg,
                ["roleEquip"] = r.roleEquip,
                ["nickName"] = r.nickName,
                ["desc"] = r.desc,
                ["level"] = r.level,
                ["exp"] = r.exp,
                ["board"] = r.board,
                ["relivePoint"] = r.relivePoint,
                ["isContractor"] = r.isContractor,
                ["conDttm"] = r.conDttm,
                ["devLevel"] = Math.Max(1, r.devLevel), // the client counts creator levels from 1
                ["shareds"] = shareds,
                ["redpoint"] = redpoint,
            };
        }

        /// <summary>AccountInfo.cert: 1 once a phone number or e-mail address is bound.</summary>
        private static int Cert(AccountRecord a)
        {
            return string.IsNullOrEmpty(a.phone) && string.IsNullOrEmpty(a.email) ? 0 : 1;
        }

        private static void CheckAccountName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new CommandError(ErrorCode.ACCOUNT_EMPTY, "account is empty");
            if (name.Length > MaxAccountNameLength)
                throw new CommandError(ErrorCode.ACCOUNT_LENGTH_OVERFLOW, "account longer than " + MaxAccountNameLength);
            foreach (char c in name)
            {
                if (char.IsWhiteSpace(c) || char.IsControl(c))
                    throw new CommandError(ErrorCode.ACCOUNT_TYPE_ERROR, "account has spaces or control characters");
            }
        }

        private static void CheckPhone(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
                throw new CommandError(ErrorCode.ACCOUNT_EMPTY, "phone number is empty");
            string digits = phone.StartsWith("+") ? phone.Substring(1) : phone;
            if (!IsDigits(digits) || digits.Length < 5 || digits.Length > 20)
                throw new CommandError(ErrorCode.ACCOUNT_TYPE_ERROR, "not a phone number");
        }

        private static void CheckEmail(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                throw new CommandError(ErrorCode.ACCOUNT_EMPTY, "e-mail address is empty");
            if (email.Length > 64)
                throw new CommandError(ErrorCode.ACCOUNT_LENGTH_OVERFLOW, "e-mail address longer than 64");
            int at = email.IndexOf('@');
            bool ok = at > 0 && at == email.LastIndexOf('@') && email.IndexOf('.', at) > at + 1 &&
                      !email.EndsWith(".");
            foreach (char c in email)
            {
                if (char.IsWhiteSpace(c) || char.IsControl(c)) ok = false;
            }
            if (!ok)
                throw new CommandError(ErrorCode.ACCOUNT_TYPE_ERROR, "not an e-mail address");
        }

        private static void CheckNickName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new CommandError(ErrorCode.NICK_NAME_TYPE_ORDER, "nickname is empty");
            int weight = 0;
            foreach (char c in name)
            {
                if (char.IsControl(c))
                    throw new CommandError(ErrorCode.NICK_NAME_TYPE_ORDER, "nickname has control characters");
                weight += c >= 0x4E00 && c <= 0x9FA5 ? 2 : 1;
            }
            if (weight > MaxNickNameWeight)
                throw new CommandError(ErrorCode.NICK_NAME_OVERFLOW, "nickname longer than " + MaxNickNameWeight);
        }

        private static string NormalizeEmail(string email)
        {
            return (email ?? "").Trim().ToLowerInvariant();
        }

        private static bool IsDigits(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            foreach (char c in s)
            {
                if (c < '0' || c > '9') return false;
            }
            return true;
        }

        private static string NonEmpty(string s)
        {
            return string.IsNullOrEmpty(s) ? null : s;
        }

        /// <summary>A field as a string: strings as they are, numbers and booleans as their JSON text, else null.</summary>
        private static string Str(JsonObject o, string key)
        {
            if (o == null || !o.TryGetPropertyValue(key, out var node) || node == null) return null;
            if (node is JsonValue v)
            {
                if (v.TryGetValue<string>(out var s)) return s;
                return v.ToJsonString();
            }
            return node.ToJsonString();
        }

        /// <summary>A field as an int: numbers, or strings holding one; else 0.</summary>
        private static int Int(JsonObject o, string key)
        {
            if (o == null || !o.TryGetPropertyValue(key, out var node) || node == null) return 0;
            if (node is JsonValue v)
            {
                if (v.TryGetValue<int>(out var i)) return i;
                if (v.TryGetValue<long>(out var l)) return (int) l;
                if (v.TryGetValue<double>(out var d)) return (int) d;
                if (v.TryGetValue<string>(out var s) && int.TryParse(s, out var p)) return p;
                if (v.GetValueKind() == JsonValueKind.Number && int.TryParse(v.ToJsonString(), out var n)) return n;
            }
            return 0;
        }

        private static string Reply(int cmd, int errCode, string err, JsonObject message)
        {
            var reply = new JsonObject
            {
                ["cmd"] = cmd,
                ["errCode"] = errCode,
                ["err"] = err,
                ["message"] = message,
            };
            return reply.ToJsonString(WireJson);
        }

        /// <summary>Non-ASCII text (Chinese nicknames) is written as is, not as \u escapes.</summary>
        private static readonly JsonSerializerOptions WireJson = new JsonSerializerOptions
        {
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        private static string CmdName(int cmd)
        {
            switch (cmd)
            {
                case Cmd.Login: return "Login";
                case Cmd.Register: return "Register";
                case Cmd.Logout: return "Logout";
                case Cmd.UpdatePlayerData: return "UpdatePlayerData";
                case Cmd.HeartSync: return "HeartSync";
                case Cmd.PhoneCode: return "PhoneCode";
                case Cmd.EmailCode: return "EmailCode";
                case Cmd.BindPhone: return "BindPhone";
                case Cmd.BindEmail: return "BindEmail";
                case Cmd.AccountActivity: return "AccountActivity";
                case Cmd.ShopItemList: return "ShopItemList";
                case AdventureCmd.AdventureDataList: return "AdventureDataList";
                case AdventureCmd.AdventureData: return "AdventureData";
                case ReviveCmd.ReviveMessage: return "ReviveMessage";
                case DailyStageCmd.DailyStageList: return "DailyStageList";
                case DailyStageCmd.DailyStageStart: return "DailyStageStart";
                case DailyStageCmd.DailyStageComplete: return "DailyStageComplete";
                case DailyStageCmd.DailyStageReward: return "DailyStageReward";
                case Cmd.RemoteLevel1: return "RemoteLevel1";
                case Cmd.RemoteLevel2: return "RemoteLevel2";
                case Cmd.RemotePushLevel: return "RemotePushLevel";
                case Cmd.RemoteLevelAddress: return "RemoteLevelAddress";
                case Cmd.MusicResource: return "MusicResource";
                case Cmd.Praise: return "Praise";
                case Cmd.RemoteLevelTag: return "RemoteLevelTag";
                case Cmd.DeleteLevelTag: return "DeleteLevelTag";
                case Cmd.GetLevelTag: return "GetLevelTag";
                case Cmd.RemoteLevelHotTag: return "RemoteLevelHotTag";
                case Cmd.PlayGame: return "PlayGame";
                case Cmd.LevelProgress: return "LevelProgress";
                case ShopCmd.ShopRoleBuy: return "ShopRoleBuy";
                case ShopCmd.ShopRoleSave: return "ShopRoleSave";
                case PlayerShopCmd.PlayerShopItemList: return "PlayerShopItemList";
                case PlayerShopCmd.PlayerShopMineList: return "PlayerShopMineList";
                case PlayerShopCmd.PlayerShopBuy: return "PlayerShopBuy";
                case PlayerShopCmd.PlayerShopWithdraw: return "PlayerShopWithdraw";
                case ShareCmd.ShareMessage: return "ShareMessage";
                case ShareCmd.GetPowerMessage: return "GetPowerMessage";
                case ActivityCmd.ActivityList: return "ActivityList";
                case ActivityCmd.LoginActivityData: return "LoginActivityData";
                case ActivityCmd.MysticalActivityData: return "MysticalActivityData";
                case ActivityCmd.LoginActivityReceive: return "LoginActivityReceive";
                case ActivityCmd.MysticalActivityReceive: return "MysticalActivityReceive";
                case MailCmd.MailList: return "MailList";
                case MailCmd.UseMail: return "UseMail";
                case SocialCmd.GetOtherPlayer: return "GetOtherPlayer";
                case SocialCmd.Like: return "Like";
                case SocialCmd.GetLike: return "GetLike";
                case SocialCmd.Follow: return "Follow";
                case SocialCmd.CancelFollow: return "CancelFollow";
                case SocialCmd.GetFollowList: return "GetFollowList";
                case SocialCmd.GetFuns: return "GetFuns";
                case SocialCmd.GetBoard: return "GetBoard";
                case SocialCmd.DelBoard: return "DelBoard";
                case SocialCmd.SendBoard: return "SendBoard";
                case SocialCmd.ProducerLevel: return "ProducerLevel";
                case MusicCmd.AddFavoriteRes: return "AddFavoriteRes";
                case MusicCmd.RemoveFavoriteRes: return "RemoveFavoriteRes";
                case MusicCmd.SearchMusic: return "SearchMusic";
                case MusicCmd.FavoriteResList: return "FavoriteResList";
                default: return "(unknown)";
            }
        }

        /// <summary>The request's message for the log, with passwords and codes masked.</summary>
        private static string Describe(JsonObject msg)
        {
            var copy = msg.DeepClone() as JsonObject;
            foreach (var secret in new[] {"password", "access_token", "refresh_token", "code"})
            {
                if (copy.ContainsKey(secret) && copy[secret] != null) copy[secret] = "***";
            }
            return Shorten(copy.ToJsonString(WireJson));
        }

        private static string Shorten(string s)
        {
            if (s == null) return "";
            return s.Length > 400 ? s.Substring(0, 400) + "..." : s;
        }
    }
}
