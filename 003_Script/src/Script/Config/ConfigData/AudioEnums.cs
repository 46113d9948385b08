/*
 * Enumerates audio categories and the sound events for players, blocks, guns and UI, each numbered
 * from 0 in order. These enums carry System.Serializable. Unity stores enum fields as their
 * integer value, so renumbering a member or inserting one shifts what saved data refers to.
 */
namespace Script.Config.ConfigData
{
    [System.Serializable]
    public enum AudioType
    {
        Player = 0,
        Block = 1,
        UI = 2,
        Particle = 3
    }

    [System.Serializable]
    public enum PlayerAudioEvent
    {
        JUMP = 0, //玩家跳跃
        STAMP = 1, //玩家踩踏地面
        GROUONDATTACK = 2, //玩家地面攻击
        AIRATTACK = 3, //玩家空中攻击
        DIE = 4, //玩家死亡，同时播放玩家死亡语音
        SILDERATTACK = 5, //玩家滑铲攻击
    }

    [System.Serializable]
    public enum BlockAudioEvent
    {
        Enter = 0, //碰撞组件
        Falling = 1, //下落
        Down = 2 //落在地上停止
    }

    [System.Serializable]
    public enum GunAudioEvent
    {
        Fire = 0 //发射
    }


    /// <summary>
    /// UI events run from 0 to 19 with no gaps.
    /// </summary>
    [System.Serializable]
    public enum UIAudioEvent
    {
        CLICK = 0,
        RETURN = 1,
        ADVENTURE = 2,
        CANCEL = 3,
        PAGE = 4,
        EXPAND = 5,
        EDIT = 6,
        SWITCH = 7,
        CLOSEWINDOW = 8,
        WIN1 = 9,
        WIN2 = 10,
        WIN3 = 11,
        COIN = 12,
        DIAMOND = 13,
        WELCOME = 14,
        CREATELEVEL = 15,
        DELETELEVEL = 16,
        PAUSE = 17,
        UPLOADSUCESSFUL = 18,
        SCREENSHOTS = 19,
    }
}
