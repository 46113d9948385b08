using Script.Events;
using Newtonsoft.Json.Linq;

namespace Script.Manager.Net
{
    /// <summary>
    /// 网络请求协议号
    /// </summary>
    public enum CmdId
    {
        /// <summary>
        /// None is 0, which is the value of an unset CmdId, and it names no request. Every other
        /// value is a protocol number shared with the server, so never renumber one. Numbers mostly
        /// fall in blocks of a hundred by feature, but members are not listed in numeric order.
        /// PlayerShopItemList 10302 sits after ShopBuy 10400, ShopRoleBuy 10700 comes after
        /// ShopItemList 10701, and DeleteLevelTag 10603 comes before RemoteLevelHotTag 10602. Ads,
        /// 100035, has six digits and lies outside every block. Blocks have gaps such as 10010,
        /// 10011 and 10014, so never step through the values or derive one from another.
        /// </summary>
        None = 0,

        /// <summary>
        /// 登录
        /// </summary>
        Login = 10000,

        /// <summary>
        /// 注册
        /// </summary>
        Register = 10001,

        /// <summary>
        /// 退出登录
        /// </summary>
        Logout = 10002,

        /// <summary>
        /// 同步用户数据
        /// </summary>
        UpdatePlayerData = 10003,

        /// <summary>
        /// 点赞
        /// </summary>
        LikeMessage = 10004,

        /// <summary>
        /// 获取点赞状态
        /// </summary>
        GetLikeMessage = 10005,

        /// <summary>
        /// 获取其他玩家信息
        /// </summary>
        GetOtherPlayerMessage = 10006,

        /// <summary>
        /// 获取留言板信息
        /// </summary>
        GetBoardMessage = 10007,

        /// <summary>
        /// 删除留言板消息
        /// </summary>
        DelBoardMessage = 10008,

        /// <summary>
        /// 发送留言板信息
        /// </summary>
        SendBoardMessage = 10009,

        /// <summary>
        /// 获取体力和金币
        /// </summary>
        GetBuyPowerMessage = 10012,

        /// <summary>
        /// 使用体力
        /// </summary>
        GetPowerMessage = 10013,

        /// <summary>
        /// 信息同步消息
        /// </summary>
        HeartSync = 10015,

        // 短信验证码
        PhoneCode = 10016,

        // 邮箱验证码
        EmailCode = 10017,

        /// <summary>
        /// 账号激活
        /// </summary>
        AccountActivity = 10018,

        /// <summary>
        /// 关注他人
        /// </summary>
        FollowPlayerMessage = 10020,

        /// <summary>
        /// 取消关注
        /// </summary>
        CancelFollowMessage = 10021,

        /// <summary>
        /// 获取关注列表
        /// </summary>
        GetFollowListMessage = 10022,

        /// <summary>
        /// 获取粉丝列表
        /// </summary>
        GetFunsMessage = 10023,

        /// <summary>
        /// 炼金术士等级信息
        /// </summary>
        ProducerLevel = 10025,

        /// <summary>
        /// 消耗钻石复活
        /// </summary>
        ReviveMessage = 10029,

        /// <summary>
        /// 分享
        /// </summary>
        ShareMessage = 10030,

        /// <summary>
        /// 绑定手机
        /// </summary>
        BindPhone = 10040,

        /// <summary>
        /// 绑定邮箱
        /// </summary>
        BindEmail = 10041,

        /// <summary>
        /// 搜索关卡
        /// </summary>
        SearchRemote = 10101,

        /// <summary>
        /// 点赞关卡
        /// </summary>
        Praise = 10102,

        /// <summary>
        /// 获取指定远程关卡存储地址
        /// </summary>
        RemoteLevelAddress = 10104,

        /// <summary>
        /// 返回远程关卡
        /// </summary>
        RemoteLevel1 = 10200,

        /// <summary>
        /// 返回远程关卡
        /// </summary>
        RemoteLevel2 = 10201,

        /// <summary>
        /// 查询推荐音乐
        /// </summary>
        MusicResource = 10301,

        /// <summary>
        /// 收藏音乐
        /// </summary>
        AddFavoriteRes = 10303,

        /// <summary>
        /// 取消收藏
        /// </summary>
        RemoveFavoriteRes = 10304,

        /// <summary>
        /// 查询音乐
        /// </summary>
        SearchMusic = 10305,

        /// <summary>
        /// 查询收藏音乐
        /// </summary>
        FavoriteResList = 10306,

        /// <summary>
        /// 商城购买
        /// </summary>
        ShopBuy = 10400,

        /// <summary>
        /// 自定义商品列表
        /// </summary>
        PlayerShopItemList = 10302,

        /// <summary>
        /// 自定义商品管理 
        /// </summary>
        PlayerShopMineList = 10307,

        /// <summary>
        /// 从玩家商城购买商品
        /// </summary>
        PlayerShopBuy = 10401,

        /// <summary>
        /// 提取玩家商城货币
        /// </summary>
        PlayerShopWithdraw = 10402,

        /// <summary>
        /// 关卡进度
        /// </summary>
        LevelProgress = 10501,

        /// <summary>
        /// 冒险模式关卡列表
        /// </summary>
        AdventureDataList = 10502,

        /// <summary>
        /// 冒险模式关卡数据
        /// </summary>
        AdventureData = 10503,

        /// <summary>
        /// 点击开始游戏
        /// </summary>
        PlayGame = 10505,

        /// <summary>
        /// 添加关卡标签
        /// </summary>
        RemoteLevelTag = 10601,

        /// <summary>
        /// 删除关卡标签
        /// </summary>
        DeleteLevelTag = 10603,

        /// <summary>
        /// 热门标签
        /// </summary>
        RemoteLevelHotTag = 10602,

        /// <summary>
        /// 查询关卡的标签
        /// </summary>
        GetLevelTag = 10604,

        /// <summary>
        /// 皮肤列表
        /// </summary>
        ShopItemList = 10701,

        /// <summary>
        /// 购买皮肤
        /// </summary>
        ShopRoleBuy = 10700,

        /// <summary>
        /// 保存当前自定义角色
        /// </summary>
        ShopRoleSave = 10702,

        /// <summary>
        /// 推荐关卡到云端
        /// </summary>
        RemotePushLevel = 10800,

        /// <summary>
        /// 获取合集日常列表
        /// </summary>
        DailyStageList = 10850,

        /// <summary>
        /// 获取合集日常数据
        /// </summary>
        DailyStageOverList = 10851,

        /// <summary>
        /// 请求开始合集日常
        /// </summary>
        DailyStageStart = 10852,

        /// <summary>
        /// 完成合集日常
        /// </summary>
        DailyStageComplete = 10853,

        /// <summary>
        /// 领取活动合集日常奖励
        /// </summary>
        DailyStageReward = 10854,

        /// <summary>
        /// 领取邮件奖励
        /// </summary>
        UseMail = 10900,

        /// <summary>
        /// 获取邮件信息
        /// </summary>
        MailList = 10901,

        /// <summary>
        /// 获取活动列表
        /// </summary>
        ActivityList = 10950,

        /// <summary>
        /// 获取登录送活动信息
        /// </summary>
        LoginActivityData = 10951,

        /// <summary>
        /// 获取神秘学徒活动信息
        /// </summary>
        MysticalActivityData = 10952,

        /// <summary>
        /// 领取登录送活动奖励
        /// </summary>
        LoginActivityReceive = 10953,

        /// <summary>
        /// 领取神秘学徒活动奖励
        /// </summary>
        MysticalActivityReceive = 10954,

        /// <summary>
        /// 获取奖励广告
        /// </summary>
        Ads = 100035,
    }
}
