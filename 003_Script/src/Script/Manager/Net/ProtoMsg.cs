/*
 * Defines the client's request messages. Each class derives from RequestMessage, names its command
 * through GetCmdID and carries its payload in public fields, which the Newtonsoft.Json attribute
 * on SearchMusicMessage.q shows are written as JSON. Most classes are tied to one command, but
 * GetFollowListMessage and FollowPlayerMessage take the command id in their constructor, so one
 * class serves more than one command. Classes without a constructor have their fields set after
 * creation, and a field left unset keeps its default: 0 for numbers and null for strings.
 * GetPowerMessage and HeartSyncMessage return false from IsHandleNetEvent, and the rest keep the
 * base behaviour.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Script.Manager.Net
{
    /// <summary>
    /// 发送留言
    /// </summary>
    public class SendBoardMessage : RequestMessage
    {
        public long accId;
        public string msg;
        public int pageNo;
        public int pageSize;

        /// <summary>
        /// Takes every field, so a board message always carries an account, text and a page window.
        /// </summary>
        public SendBoardMessage(long accId, string msg, int pageNo, int pageSize)
        {
            this.accId = accId;
            this.pageNo = pageNo;
            this.pageSize = pageSize;
            this.msg = msg;
        }

        public override CmdId GetCmdID()
        {
            return CmdId.SendBoardMessage;
        }
    }

    /// <summary>
    /// 查询体力购买数量
    /// </summary>
    public class GetBuyPowerMessage : RequestMessage
    {
        /// <summary>
        /// There are no payload fields, so the command id alone forms the request.
        /// </summary>
        public override CmdId GetCmdID()
        {
            return CmdId.GetBuyPowerMessage;
        }
    }
    
    /// <summary>
    /// 同步体力状态
    /// </summary>
    public class GetPowerMessage : RequestMessage
    {
        public override CmdId GetCmdID()
        {
            return CmdId.GetPowerMessage;
        }

        public override bool IsHandleNetEvent()
        {
            // This is one of the two messages in this file that return false here.
            return false;
        }
    }

    /// <summary>
    /// 复活消息
    /// </summary>
    public class GetReviveMessage : RequestMessage
    {
        public override CmdId GetCmdID()
        {
            return CmdId.ReviveMessage;
        }

        /// <summary>
        /// If it is not set after creation, point stays 0.
        /// </summary>
        public int point;
    }

    /// <summary>
    /// 分享消息
    /// </summary>
    public class GetShareMessage : RequestMessage
    {
        /// <summary>
        /// If it is not set after creation, id stays 0.
        /// </summary>
        public int id;

        public override CmdId GetCmdID()
        {
            return CmdId.ShareMessage;
        }
    }

    /// <summary>
    /// 获取关注列表
    /// </summary>
    public class GetFollowListMessage : RequestMessage
    {
        public int pageNo;
        public int pageSize;
        /// <summary>
        /// The only constructor always replaces this initializer. As a public field, cmdId is
        /// included alongside the paging values when Newtonsoft.Json serializes the message with
        /// default settings.
        /// </summary>
        public CmdId cmdId = CmdId.GetFollowListMessage;

        public GetFollowListMessage(CmdId cmd, int pageNo, int pageSize)
        {
            cmdId = cmd;
            this.pageNo = pageNo;
            this.pageSize = pageSize;
        }

        public override CmdId GetCmdID()
        {
            // Returns whichever command the caller passed, so the same paging request can target
            // different list commands.
            return cmdId;
        }
    }

    /// <summary>
    /// 关注/取消关注玩家
    /// </summary>
    public class FollowPlayerMessage : RequestMessage
    {
        public long accId;

        public override CmdId GetCmdID()
        {
            // Returns the id given to the constructor, so one class can send either of the
            // commands the caller chooses.
            return cmd;
        }

        /// <summary>
        /// This field is private, so Newtonsoft.Json's default settings leave it out of the
        /// payload, unlike GetFollowListMessage.cmdId.
        /// </summary>
        private CmdId cmd = CmdId.FollowPlayerMessage;

        public FollowPlayerMessage(long accId, CmdId cmdId)
        {
            this.accId = accId;
            cmd = cmdId;
        }
    }

    /// <summary>
    /// 获取粉丝列表
    /// </summary>
    public class GetFunsMessage : RequestMessage
    {
        public int pageNo;
        public int pageSize;

        /// <summary>
        /// Only paging values are sent, with no account id.
        /// </summary>
        public GetFunsMessage(int pageNo, int pageSize)
        {
            this.pageNo = pageNo;
            this.pageSize = pageSize;
        }

        public override CmdId GetCmdID()
        {
            return CmdId.GetFunsMessage;
        }
    }

    /// <summary>
    ///心跳消息
    /// </summary>
    public class HeartSyncMessage : RequestMessage
    {
        public override CmdId GetCmdID()
        {
            return CmdId.HeartSync;
        }

        public override bool IsHandleNetEvent()
        {
            // Like GetPowerMessage, this returns false here and sends no fields.
            return false;
        }
    }

    /// <summary>
    ///添加收藏
    /// </summary>
    public class AddFavoriteMusicMessage : RequestMessage
    {
        public long resId;
        public int type;

        /// <summary>
        /// Takes the same resId and type pair as RemoveFavoriteMusicMessage, so the same values can
        /// be passed to either command.
        /// </summary>
        public AddFavoriteMusicMessage(long resId, int type)
        {
            this.resId = resId;
            this.type = type;
        }

        public override CmdId GetCmdID()
        {
            return CmdId.AddFavoriteRes;
        }
    }

    /// <summary>
    /// 移除收藏
    /// </summary>
    public class RemoveFavoriteMusicMessage : RequestMessage
    {
        public long resId;
        public int type;

        public RemoveFavoriteMusicMessage(long resId, int type)
        {
            this.resId = resId;
            this.type = type;
        }

        public override CmdId GetCmdID()
        {
            return CmdId.RemoveFavoriteRes;
        }
    }

    /// <summary>
    /// 搜索音乐
    /// </summary>
    public class SearchMusicMessage : RequestMessage
    {
        /// <summary>
        /// With both Ignore settings, a null q is left out of the JSON entirely. An empty string is
        /// not the default for string, so "" is still sent.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string q;
        public int pageNo;
        public int pageSize;

        /// <summary>
        /// q defaults to null, so a search without a query sends only the paging values.
        /// </summary>
        public SearchMusicMessage(int pageNo, int pageSize, string q = null)
        {
            this.q = q;
            this.pageNo = pageNo;
            this.pageSize = pageSize;
        }
        

        public override CmdId GetCmdID()
        {
            return CmdId.SearchMusic;
        }
    }

    /// <summary>
    /// 收藏列表
    /// </summary>
    public class FavoriteMusicListMessage : RequestMessage
    {
        public int type;

        public FavoriteMusicListMessage(int type)
        {
            this.type = type;
        }

        public override CmdId GetCmdID()
        {
            return CmdId.FavoriteResList;
        }
    }

    /// <summary>
    /// 获取玩家生产者等级
    /// </summary>
    public class ProducerLevelMessage : RequestMessage
    {
        /// <summary>
        /// With no constructor, accId must be set after creation or it stays 0.
        /// </summary>
        public long accId;

        public override CmdId GetCmdID()
        {
            return CmdId.ProducerLevel;
        }
    }

    /// <summary>
    /// 获取邮件列表
    /// </summary>
    public class MailListMessage : RequestMessage
    {
        public override CmdId GetCmdID()
        {
            return CmdId.MailList;
        }
    }

    /// <summary>
    /// 邮件操作
    /// </summary>
    public class UseMailMessage : RequestMessage
    {
        /// <summary>
        /// The serialized names are id and oper, not the constructor's parameter names mailId and
        /// type.
        /// </summary>
        public long id;
        public int oper;

        /// <summary>
        /// 操作
        /// </summary>
        /// <param name="mailId"></param>
        /// <param name="type">领取奖励=2 删除=4</param>
        public UseMailMessage(long mailId, int type)
        {
            id = mailId;
            oper = type;
        }

        public override CmdId GetCmdID()
        {
            return CmdId.UseMail;
        }
    }

    /// <summary>
    /// 绑定手机号
    /// </summary>
    public class BindTelephoneMessage : RequestMessage
    {
        public string phone;
        public string code;
        public string password;

        /// <summary>
        /// All three values come only through this constructor. BindEmailMessage has the same
        /// shape, with email in place of phone.
        /// </summary>
        public BindTelephoneMessage(string phone, string code, string password)
        {
            this.phone = phone;
            this.code = code;
            this.password = password;
        }

        public override CmdId GetCmdID()
        {
            return CmdId.BindPhone;
        }
    }

    /// <summary>
    /// 绑定邮箱
    /// </summary>
    public class BindEmailMessage : RequestMessage
    {
        public string email;
        public string code;
        public string password;

        public BindEmailMessage(string email, string code, string password)
        {
            this.email = email;
            this.code = code;
            this.password = password;
        }

        public override CmdId GetCmdID()
        {
            return CmdId.BindEmail;
        }
    }

    /// <summary>
    /// 请求活动数据
    /// </summary>
    public class GetActivityListMessage : RequestMessage
    {
        public override CmdId GetCmdID()
        {
            // This activity request and the next four carry no fields, and each differs only in
            // the command it names.
            return CmdId.ActivityList;
        }
    }

    /// <summary>
    /// 请求登录活动数据
    /// </summary>
    public class LoginActivityDataMessage : RequestMessage
    {
        public override CmdId GetCmdID()
        {
            return CmdId.LoginActivityData;
        }
    }

    /// <summary>
    /// 请求领取登录活动
    /// </summary>
    public class LoginActivityReceiveMessage : RequestMessage
    {
        public override CmdId GetCmdID()
        {
            return CmdId.LoginActivityReceive;
        }
    }

    /// <summary>
    /// 请求神秘活动数据
    /// </summary>
    public class MysticalActivityDataMessage : RequestMessage
    {
        public override CmdId GetCmdID()
        {
            return CmdId.MysticalActivityData;
        }
    }

    /// <summary>
    /// 请求领取神秘活动
    /// </summary>
    public class MysticalActivityReceiveMessage : RequestMessage
    {

        public override CmdId GetCmdID()
        {
            return CmdId.MysticalActivityReceive;
        }
    }

    /// <summary>
    /// 账户活动
    /// </summary>
    public class AccountActivityMessage : RequestMessage
    {
        /// <summary>
        /// If it is not set after creation, activityCode stays null.
        /// </summary>
        public string activityCode;

        public override CmdId GetCmdID()
        {
            return CmdId.AccountActivity;
        }
    }

    /// <summary>
    /// 通知服务器玩家开始玩游戏
    /// </summary>
    public class PlayGameMessage : RequestMessage
    {
        /// <summary>
        /// If it is not set after creation, gameId stays 0.
        /// </summary>
        public int gameId;

        public override CmdId GetCmdID()
        {
            return CmdId.PlayGame;
        }
    }
    
    /// <summary>
    /// 远程下载地址
    /// </summary>
    public class RemoteDownloadAddressMessage : RequestMessage
    {
        /// <summary>
        /// The level id here is a string, while the other messages use numeric ids.
        /// </summary>
        public string gameLevelId;

        public override CmdId GetCmdID()
        {
            return CmdId.RemoteLevelAddress;
        }
    }
}
