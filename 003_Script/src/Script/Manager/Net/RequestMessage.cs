/*
 * Command messages the client posts: each subclass names its CmdId, and its public fields become
 * the "message" object that NetManager serializes with Json.NET. IsHandleNetEvent decides the
 * route: true, the default, sends a message through the one-at-a-time queue with network events,
 * and false posts it immediately. No subclass here overrides it, so all of these are queued.
 * Fields marked with JsonProperty ignore handling are left out when null or default.
 */
using Newtonsoft.Json;
using Script.Module.Account;

namespace Script.Manager.Net
{
    public abstract class RequestMessage
    {
       
        /// <summary>
        /// Sets the cmd number written into the request envelope.
        /// </summary>
        public abstract CmdId GetCmdID();

        /// <summary>
        /// Override to return false for messages that should skip the queue and raise no
        /// NetworkSendEvent; their replies never advance the queue.
        /// </summary>
        public virtual bool IsHandleNetEvent(){
            return true;
        }
    }

    /// <summary>
    /// type is sent as an AccountRegisterType int. The two-argument constructor registers by
    /// account name only.
    /// </summary>
    public class RegisterMessage : RequestMessage
    {
        public int type;
        public string accName;
        public string password;
        public string code;
        public string phone;
        public string email;

        public RegisterMessage(string name, string pwd){
            accName = name;
            password = pwd;
            type = (int) AccountRegisterType.Acctount;
        }
        
        public RegisterMessage(string name, string pwd, string code, int type){
            accName = name;
            password = pwd;
            this.code = code;
            this.type = type;
            // For telephone or email registration the name also fills phone or email; any other
            // type leaves both null.
            if (type == (int) AccountRegisterType.Telephone){
                phone = name;
            }
            else if (type == (int) AccountRegisterType.Email){
                email = name;
            }
        }

        public override CmdId GetCmdID(){
            return CmdId.Register;
        }
    }

    /// <summary>
    /// Every public field is serialized, so anything a constructor leaves unset goes out as null or
    /// 0. No constructor shown sets expires_in or nickname.
    /// </summary>
    public class LoginMessage : RequestMessage
    {
        // 账号
        public string accName;
        // 密码
        public string password;
        public string platform;

        public int type;
        public string mac;
        public string country;
        // 第三方
        public string openid;
        public string access_token;
        public int expires_in;
        public string pf;
        public string pfkey;
        public string nickname;
        public string code;
        public string refresh_token;
        // 验证码
        public string phone;
        public string email;

        public LoginMessage(string name, string pwd, int type, string platform, string mac, string country){
            this.platform = platform;
            this.type = type;
            // The login name is copied into phone or email according to type, and accName always
            // gets it as well.
            if (type == (int) AccountLoginType.Telephone){
                phone = name;
            }
            else if (type == (int) AccountLoginType.Email){
                email = name;
            }
            accName = name;
            password = pwd;
            this.mac = mac;
            this.country = country;

        }

        /// <summary>
        /// Sends no credentials, only the login type and device details.
        /// </summary>
        public LoginMessage(int type, string platform, string mac, string country){
            this.platform = platform;
            this.type = type;
            this.mac = mac;
            this.country = country;
        }

        /// <summary>
        /// Fills the third-party fields from the auth callback. accName carries the unionid, and
        /// openid is sent separately.
        /// </summary>
        public LoginMessage(int type, string platform, string mac, string country, AuthCallbackMsg callbackMsg){
            this.platform = platform;
            this.type = type;
            this.mac = mac;
            this.country = country;
            this.code = callbackMsg.code;
            this.accName = callbackMsg.unionid;
            this.openid = callbackMsg.openid;
            this.pf = callbackMsg.pf;
            this.pfkey = callbackMsg.pfkey;
            this.refresh_token = callbackMsg.refresh_token;
            this.access_token = callbackMsg.access_token;
        }

        public override CmdId GetCmdID(){
            return CmdId.Login;
        }
    }
    /// <summary>
    /// Has no fields, so it serializes as an empty object; NetManager sends it when the application
    /// quits.
    /// </summary>
    public class LogoutMessage : RequestMessage
    {
        public override CmdId GetCmdID(){
            return CmdId.Logout;
        }
    }

    public class PhoneCodeMessage : RequestMessage
    {
        public string phone;

        public PhoneCodeMessage(string phone){
            this.phone = phone;
        }
        public override CmdId GetCmdID(){
            return CmdId.PhoneCode;
        }
    }
    
    public class EmailCodeMessage : RequestMessage
    {
        public string email;

        public EmailCodeMessage(string email){
            this.email = email;
        }
        public override CmdId GetCmdID(){
            return CmdId.EmailCode;
        }
    }

    /// <summary>
    /// Partial profile update: each field is omitted when null. For example, new
    /// UpdatePlayerMessage(nickName: "x") sends only {"nickName":"x"}.
    /// </summary>
    public class UpdatePlayerMessage : RequestMessage
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string icon;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string roleImg;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string nickName;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string desc;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string roleEquip; //更新装备

        public UpdatePlayerMessage(string icon = null, string roleImg = null, string nickName = null, string desc = null, string roleEquip = null){
            this.icon = icon;
            this.roleImg = roleImg;
            this.nickName = nickName;
            this.desc = desc;
            this.roleEquip = roleEquip;
        }

        public override CmdId GetCmdID(){
            return CmdId.UpdatePlayerData;
        }
    }

    /// <summary>
    /// Shares CmdId.UpdatePlayerData with UpdatePlayerMessage, so replies to both go to whichever
    /// handler is registered for that id. board is always sent, even when 0.
    /// </summary>
    public class SetPlayerBoardMessage : RequestMessage
    {
        public int board;

        public SetPlayerBoardMessage(int board){
            this.board = board;
        }

        public override CmdId GetCmdID(){
            return CmdId.UpdatePlayerData;
        }
    }

    public class DailyStageListMessage : RequestMessage
    {
        public override CmdId GetCmdID(){
            return CmdId.DailyStageList;
        }
    }

    public class DailyStageOverListMessage : RequestMessage
    {
        public override CmdId GetCmdID(){
            return CmdId.DailyStageOverList;
        }
    }

    public class DailyStageStartMessage : RequestMessage
    {
        public override CmdId GetCmdID(){
            return CmdId.DailyStageStart;
        }
    }

    /// <summary>
    /// No constructor; callers set gameLevelId after creating it, or 0 is sent.
    /// </summary>
    public class DailyStageCompleteMessage : RequestMessage
    {
        public long gameLevelId;

        public override CmdId GetCmdID(){
            return CmdId.DailyStageComplete;
        }
    }

    public class DailyStageRewardMessage : RequestMessage
    {
        public override CmdId GetCmdID(){
            return CmdId.DailyStageReward;
        }
    }

    public class GetRemotePushLevelMessage : RequestMessage
    {
        public override CmdId GetCmdID(){
            return CmdId.RemotePushLevel;
        }
    }

    public class GetHotTagMessage : RequestMessage
    {
        public override CmdId GetCmdID(){
            return CmdId.RemoteLevelHotTag;
        }
    }

    /// <summary>
    /// Paged query with defaults: parentId 1, page size 10, pageNo 0, empty text filters and type
    /// "0". accId is omitted from the JSON when it is 0.
    /// </summary>
    public class GetRemoteLevel1Message : RequestMessage
    {
        public int parentId = 1;
        public string description = "";
        public string q = "";
        public int pageSize = 10;
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long accId;
        public int sort;//0综合 1评分 2推荐
        public string type = "0";//0最新 1热门 2活跃 3官方

        public int pageNo;

        public override CmdId GetCmdID(){
            return CmdId.RemoteLevel1;
        }
    }

    /// <summary>
    /// Same fields and defaults as GetRemoteLevel1Message, sent under RemoteLevel2.
    /// </summary>
    public class GetRemoteLevel2Message : RequestMessage
    {
        public int parentId = 1;
        public string description = "";
        public string q = "";

        public int pageSize = 10;
        
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long accId;

        public int pageNo;

        public int sort;//0综合 1评分 2推荐
        public string type = "0";//0最新 1热门 2活跃 3官方

        public override CmdId GetCmdID(){
            return CmdId.RemoteLevel2;
        }
    }

    public class GetRemoteAudioMessage : RequestMessage
    {
        public long resourceId;
        
        public override CmdId GetCmdID(){
            return CmdId.MusicResource;
        }
    }

    public class SearchExactLevelMessage : RequestMessage
    {
        public string gameId;

        public override CmdId GetCmdID(){
            return CmdId.SearchRemote;
        }
    }
    /// <summary>
    /// Declares no GetCmdID, so any concrete subclass has to supply the command id.
    /// </summary>
    public abstract class SearchFuzzyLevelMessage : RequestMessage
    {
    }

    public class PraiseMessage : RequestMessage
    {
        // 点赞
        public string gameId;
        public override CmdId GetCmdID(){
            return CmdId.Praise;
        }
    }

    // 云端标签
    public class RemoteLevelTagMessage : RequestMessage
    {
        public string labelStr;
        public long gameLevelId;

        public override CmdId GetCmdID(){
            return CmdId.RemoteLevelTag;
        }
    }

    // 删除云端标签
    public class DeleteLevelTagMessage : RequestMessage
    {
        public string labelStr;
        public long gameLevelId;

        public override CmdId GetCmdID(){
            return CmdId.DeleteLevelTag;
        }
    }

    // 获取云端标签
    public class GetTagMessage : RequestMessage
    {
        public string labelStr;
        public long gameLevelId;

        public override CmdId GetCmdID(){
            return CmdId.GetLevelTag;
        }
    }

    public class ShopBuy : RequestMessage
    {
        public int shopGoodId;

        public override CmdId GetCmdID(){
            return CmdId.ShopBuy;
        }
    }

    public class LevelProgress : RequestMessage
    {
        public int gameId;
        public int schedule;
        public int type;

        public override CmdId GetCmdID(){
            return CmdId.LevelProgress;
        }
    }

    /// <summary>
    /// Defaults to gameId 1 and pageSize 1000; type defaults to 0.
    /// </summary>
    public class ShopItemList : RequestMessage
    {
        public int gameId = 1;
        public int pageSize = 1000;
        public int type;

        public override CmdId GetCmdID(){
            return CmdId.ShopItemList;
        }
    }

    /// <summary>
    /// idStr starts as an empty string rather than null, so it is always serialized as a string.
    /// </summary>
    public class ShopRoleBuy : RequestMessage
    {
        public string idStr = "";

        public override CmdId GetCmdID(){
            return CmdId.ShopRoleBuy;
        }
    }
    public class ShopRoleSave : RequestMessage
    {
        public string equips = "";

        public override CmdId GetCmdID(){
            return CmdId.ShopRoleSave;
        }
    }

    /// <summary>
    /// Same gameId and pageSize defaults as ShopItemList.
    /// </summary>
    public class PlayerShopItemList : RequestMessage
    {
        public int gameId = 1;
        public int pageSize = 1000;
        public int myUp; // <= 0 平台道具， >0 玩家道具，排序字段

        public override CmdId GetCmdID(){
            return CmdId.PlayerShopItemList;
        }
    }
    public class PlayerShopMineList : RequestMessage
    {
        public int gameId = 1;
        public int pageSize = 1000;

        public override CmdId GetCmdID(){
            return CmdId.PlayerShopMineList;
        }
    }

    public class PlayerShopBuy : RequestMessage
    {
        public int resId;

        public override CmdId GetCmdID(){
            return CmdId.PlayerShopBuy;
        }
    }

    public class AdventureDataListMessage : RequestMessage
    {
        public override CmdId GetCmdID(){
            return CmdId.AdventureDataList;
        }
    }
    public class AdventureDataMessage : RequestMessage
    {
        public int gameLevelId;
        public int rareNum;
        public int commonNum;
        public int schedule;

        public override CmdId GetCmdID(){
            return CmdId.AdventureData;
        }
    }
    public class PlayerShopWithdraw : RequestMessage
    {
        public long  resId;

        public override CmdId GetCmdID(){
            return CmdId.PlayerShopWithdraw;
        }
    }
}
