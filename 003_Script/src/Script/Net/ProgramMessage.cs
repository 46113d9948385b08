/*
 * Defines the payload classes for many server replies, each with public fields that mirror the
 * reply's JSON keys, so renaming a field stops it from being filled. Most are plain data.
 * GetDailyStageCallbackMessage works out the free tries left, and FollowPlayerInfo supplies a
 * fallback display name. Several list replies pair paging fields with a datas list.
 */
using System.Collections.Generic;
using Script.Manager.Level;

namespace Script.Net
{
    /// <summary>
    /// Like counters for a player: the same praise, share, fashion and pass numbers that
    /// LikePlayerCallbackMessage carries.
    /// </summary>
    public class GetLikeCallbackMessage
    {
        public long accId;
        public int num;
        public int praise;
        public int fashion;
        public int pass;
    }
    /// <summary>
    /// Only the followed account id is returned.
    /// </summary>
    public class FollowPlayerCallbackMessage
    {
        public long accId;   //被关注的玩家账号ID
    }

    /// <summary>
    /// Another player's profile. roles uses OtherRoleData, which has the same members as RoleData,
    /// so the RoleData helpers work on it.
    /// </summary>
    public class GetOtherPlayerCallbackMessage
    {
        public long accId;
        public OtherRoleData roles;
        public int praise;    //点赞数
        public int num;   //分享数
        public int fashion;   //时装数
        public int pass;   //通过数
        public int has;    //是否已关注   0 未关注  1已关注
        public int fans; //被关注数  关注他的人数
        public int favorites; //玩家开始列表被收藏总数
    }
    /// <summary>
    /// Same counters as GetLikeCallbackMessage.
    /// </summary>
    public class LikePlayerCallbackMessage
    {
        public long accId;
        public int praise;    //点赞数
        public int num;   //分享数
        public int fashion;   //时装数
        public int pass;   //通过数
    }

    /// <summary>
    /// Only a datas list, with no paging fields.
    /// </summary>
    public class GetRemotePushLevelCallbackMessage
    {        
        public List<RemoteLevelInfo> datas;  //pushlevelIDArray 返回的关卡数据      
    }

    /// <summary>
    /// Carries paging fields together with the level list in datas.
    /// </summary>
    public class GetRemoteLevelCallbackMessage
    {
        public int pageNo;
        public int pageSize;
        public int totalNum;
        public int type;
        public List<RemoteLevelInfo> datas;  //返回的关卡数据      
    }

    /// <summary>
    /// Daily stage state. GetRemainTimes derives the tries left from the first two fields.
    /// </summary>
    public class GetDailyStageCallbackMessage
    {
        public int tryTime;   //总免费次数
        public int useTryTime;   //已使用免费次数
        public int receive;  //是否已领奖励  0 还没   >=1已领取
        public int money;  //当前第几关
        public int experience;  //当前关卡无付费总经验，如果获得付费则为0
        public int propId;  //当前关卡无付费体验道具，如果获得付费则为0
        public List<long> passGameLevelId;  //前几关通关后的id 如果有parentid则显示
        public List<RemoteLevelInfo> datas;  //下面关卡的数据
        /// <summary>
        /// There is no clamping: with tryTime 5 and useTryTime 2 it returns 3, and it goes negative
        /// if useTryTime exceeds tryTime.
        /// </summary>
        public int GetRemainTimes()
        {
            return tryTime - useTryTime;
        }
    }

    public class DailyStageStartCallbackMessage
    {
        public int time;//关卡开始的时间
    }
    public class GetDailyStageOverCallbackMessage
    {
        /// <summary>
        /// Starts as an empty list, so a reply without this key leaves an empty list rather than
        /// null.
        /// </summary>
        public List<long> passGameLevelId = new List<long>();  //当前关卡通关后的id 如果有parentid则显示
    }
    public class DailyStageCompleteCallbackMessage
    {
        /// <summary>
        /// Same empty-list default as in GetDailyStageOverCallbackMessage.
        /// </summary>
        public List<long> passGameLevelId = new List<long>();  //当前关卡通关后的id 如果有parentid则显示
    }

    public class DailyStageRewardCallbackMessage
    {
        public int status;//0 普通通过 1双倍 2三倍
        public int money;
        public int coin;

        public int addExp;//当前关卡增加的经验
        public int exp; //总经验
        public int level;//等级
        public int hp;
    }

    public class ShopBuyResult
    {
        public int flat;   //true false  true成功 false失败
    }

    public class LevelProgressCallback
    {
        public int money;
        public int coin;
    }

    //请求玩家自建关卡数据
    public class PlayerShopAllCallbackMessage
    {
        public int pageNo;
        public int pageSize;
        public int totalNum;
        public int type;
        public int cash;
        public int money;

        public List< PlayerShopServerData> datas;
    }

    /// <summary>
    /// One shop entry. price is read together with priceType, and the comments below describe the
    /// remaining fields.
    /// </summary>
    public class PlayerShopServerData
    {
        public long id;
        public long gameId;
        public string resourceName;
        public string description;
        public string creator;
        public string imageSmall;
        public string imageLarge;
        public string imageLarge_1;
        public string resourceUrl;
        public int type;// 0：关卡：关卡分级（色块Block、DIY关卡Level、闯关关卡Challenge、每日挑战Daily）、人物（Role）、道具（Item）
        public int status; 
        public int subType; 
        public int point;
        public long createDttm; 
        public int priceType; //價格類型： 101:钥匙 102:金钱
        public int price;

        public int myUp;//我是否已点赞
        public int playerShopLock;
        public int salesNum; //购买玩家数量
    }

    /// <summary>
    /// Reply after uploading adventure progress. Several gains sit next to their resulting totals,
    /// such as addExp next to exp.
    /// </summary>
    public class AdventureLevelCallbackMessage
    {
        public int gameLevelId; //       冒险模式上傳的關卡進度
        public int money; //        增加金钱
        public int coin; //        增加钥匙
        public int addExp;//        add奖励经验
        public int exp;//        玩家当前经验
        public int level; //        玩家当前等级
        public int hp; //        玩家剩余体力
        public int ahp; //        玩家体力总量
        public int rareNum; //    手机端要显示的星级紫色 如：48  代表红球有4颗星 蓝球有8颗星星，星星个数为0代表没有拿到任何星星，注意可以出现0的情况
        public int commonNum; //    手机端要要显示的星级绿色 如：42
        public int schedule;
    }

    /// <summary>
    /// One board message. dttm is kept as a string, not parsed into a date.
    /// </summary>
    public class BoardMessageData
    {
        public long accId;
        public string nickName;
        public long idx;
        public string context;
        public string dttm;
    }


    public class BoardCallbackMessage
    {
        public int pageNo;
        public int pageSize;
        public int totalNum;

        public List<BoardMessageData> datas;
    }

    public class GetPowerCallbackMessage
    {
        public int hp;  //体力值
        public int lastTime;  //下次领取体力时间
    }


    public class GetBuyPowerCallbackMessage
    {
        public int hp;//购买体力成功
    }

    public class GetShareCallbackMessage
    {
        public int id;//体力或钥匙
        public int hp;
        public int point;
        public int count;
    }

    public class ReviveCallbackMessage
    {
        public int point;
    }
    

    /// <summary>
    /// A followed or following player. GetNickname gives a name that is never null or empty.
    /// </summary>
    public class FollowPlayerInfo
    {
        public long accId;
        public string nickName;
        public string icon;
        public string desc;
        public int hasF;

        /// <summary>
        /// Falls back to the account id text when nickName is null or empty: accId 1001 with no
        /// name gives "1001".
        /// </summary>
        public string GetNickname()
        {
            if (string.IsNullOrEmpty(nickName)) return accId.ToString();
            return nickName;
        }
    }

    /// <summary>
    /// Paged list of FollowPlayerInfo entries.
    /// </summary>
    public class FollowCallbackMessage
    {
        public int pageNo;
        public int pageSize;
        public int totalNum;
        public List<FollowPlayerInfo> datas;
    }


    /// <summary>
    /// Here and in ShopItemListCallbackMessage, equips arrives as a single string rather than an
    /// array of ids.
    /// </summary>
    public class ShopRoleBuyCallbackMessage
    {
        public int money; //        钱
        public int cash; //        钥匙
        public string equips; //        人物装备
    }

    public class ShopItemListCallbackMessage
    {
        public int type; //        1自己 2他人
        public int money; //        钱
        public int cash; //        钥匙
        public string equips; //        人物装备
    }

    /// <summary>
    /// Tags come as single strings, labelStr and myLabelStr, not as lists.
    /// </summary>
    public class RemoteLevelTagCallbackMessage
    {
        public string labelStr;
        public string myLabelStr;
    }

    public class OperateTagCallbackMessage
    {
        public string labelStr;
        public string myLabelStr;
    }

    public class RemoteLevelHotTagCallbackMessage
    {
        public string labelStr;
    }

    public class FavoriteCallbackMessage
    {
        /// <summary>
        /// Here flat is a bool, unlike the int flat in ShopBuyResult.
        /// </summary>
        public bool flat;
        public long resId;
    }

    /// <summary>
    /// Same shape as FavoriteMusicListCallbackMessage: paging fields plus RemoteMusicData entries.
    /// </summary>
    public class RemoteMusicListCallbackMessage
    {
        public int pageNo;
        public int pageSize;
        public int totalNum;

        public List<RemoteMusicData> datas;
    }

    public class FavoriteMusicListCallbackMessage
    {
        public int pageNo;
        public int pageSize;
        public int totalNum;

        public List<RemoteMusicData> datas;
    }

    /// <summary>
    /// Carries two URL fields, resourceUrl and resourceUrl_1, next to resourceAsset.
    /// </summary>
    public class RemoteMusicData
    {
        public long id;
        public long accId;// 作者ID
        public string version;
        public string resourceName;
        public string description;
        public int favorite;// 1:已经收藏  0:没有收藏
        public string creator;
        public int duration;
        public string imageSmall;
        public string imageLarge;
        public string resourceAsset;
        public string resourceUrl;
        public string resourceUrl_1;
        public int type;
        public int status;
        public int subType;
        public long createDttm;
    }

    public class ProducerLevelDataCallbackMessage
    {
        public int exp;//   经验
        public int level;//    等级
        public int point;//    制作者点（可领取制作点）
        public int playedNum;//    总游玩数
        public int favoritesNum;//  总收藏数
        public int votingNum;  //总点赞数
        public int levelVotingNum;  //总关卡被点赞数
        public int rank;//RANK
        public int isContractor;  //是否签约
        public long conDttm;  //签约时间
    }
    /// <summary>
    /// Its paging fields are written PageNo, PageSize and TotalNum, with capitals, unlike the other
    /// paged replies.
    /// </summary>
    public class MailListCallbackMessage
    {
        public int PageNo;
        public int PageSize;
        public int TotalNum;
        public List<MailRewardCallBackData> datas;
    }

    /// <summary>
    /// One mail. PropIdStrs carries the rewards as a string, and ExpireTime and CreateTime are
    /// longs.
    /// </summary>
    public class MailRewardCallBackData
    {
        public string PropIdStrs;//奖励道具
        public long ExpireTime;//过期时间
        public long CreateTime; //创建时间
        public int Id;//id
        public string Message;//描述
        public string Title;//标题
        public int Status; //邮件类型0系统邮件1通知邮件2奖励邮件
    }

    public class UseMaiCallBackMessage
    {
        public bool Flat;//  成功或失败
        public long Id; //  id
    }

    public class TelephoneValidateCallbackMessage
    {
        public string phone;// 手机号
        public int expire; //  到期时间
    }

    public class EmailValidateCallbackMessage
    {
        public string email;// 邮件
        public int expire; //  到期时间
    }

    public class BindTelephoneCallbackMessage
    {
        public string phone;// 手机号
    }

    public class BindEmailCallbackMessage
    {
        public string email;// 邮件
    }

    /// <summary>
    /// A bare list of ints under the key list.
    /// </summary>
    public class ActivityListMessage
    {
        public List<int> list;
    }
    //活动1
    public class LoginActivityDataCallbackMessage
    {
        public int maxDays;//最大天数
        public bool flat; //是否可领取
        public int days;//可领取天数
        public int time;//0是否可领取 （否则会跨0点 白天了，不再算昨天了）
    }
    public class LoginActivityReceiveCallbackMessage
    {
        public bool flat;
        /// <summary>
        /// Jagged array in which each inner array is one entry, and the inner lengths can differ.
        /// </summary>
        public int[][] list; //累积领取的奖励
    }
    //活动2
    public class MysticalActivityDataCallbackMessage
    {
        public bool flat; //是否可领取
        public int time;//0是否可领取 （否则会跨0点 白天了，不再算昨天了）
    }
    /// <summary>
    /// Adds the same time field as MysticalActivityDataCallbackMessage to the received list.
    /// </summary>
    public class MysticalActivityReceiveCallbackMessage
    {
        public bool flat;
        public int[][] list; //累积领取的奖励
        public int time;//0是否可领取 （否则会跨0点 白天了，不再算昨天了）
    }

    /// <summary>
    /// Only a success flag.
    /// </summary>
    public class ActivityReceiveCallbackMessage
    {
        public bool flat;
    }

    /// <summary>
    /// Same id, hp and point fields as GetShareCallbackMessage, without count.
    /// </summary>
    public class AdsCallbackMessage
    {
        public int id;//体力或钥匙
        public int hp;
        public int point;
    }

    /// <summary>
    /// Both fields are strings here, including the level id.
    /// </summary>
    public class DownloadRemoteAddressMessage
    {
        public string gameLevelId;
        public string gameUrl_1;
    }
}
