// Stand-in of the game's server (not rebuilt). The numbers the client and its server share: command ids (copied
// from the client's 003_Script/src/Script/Manager/Net/CmdId.cs) and error codes (from 003_Script/src/NetErrorCode.cs).
// Only the values this stand-in uses are listed; any other command id is answered as unknown.
namespace GameServerStub
{
    /// <summary>Command ids from the client's CmdId enum.</summary>
    public static class Cmd
    {
        public const int Login = 10000;
        public const int Register = 10001;
        public const int Logout = 10002;
        public const int UpdatePlayerData = 10003;
        public const int HeartSync = 10015;
        public const int PhoneCode = 10016;
        public const int EmailCode = 10017;
        public const int AccountActivity = 10018;
        public const int BindPhone = 10040;
        public const int BindEmail = 10041;
        public const int ShopItemList = 10701;
        public const int Praise = 10102;
        public const int RemoteLevelAddress = 10104;
        public const int RemoteLevel1 = 10200;
        public const int RemoteLevel2 = 10201;
        public const int MusicResource = 10301;
        public const int LevelProgress = 10501;
        public const int PlayGame = 10505;
        public const int RemoteLevelTag = 10601;
        public const int RemoteLevelHotTag = 10602;
        public const int DeleteLevelTag = 10603;
        public const int GetLevelTag = 10604;
        public const int RemotePushLevel = 10800;
    }

    /// <summary>Error codes from the client's NetErrorCode enum (its names kept).</summary>
    public static class ErrorCode
    {
        public const int OK = 0;
        public const int PASSWORD_ERROR = -10001;
        public const int ACCOUNT_NOT_EXIST = -10002;
        public const int ACCOUNT_EXIST = -10003;
        public const int USER_SESSION_NULL = -10004;
        /// <summary>Used here for a verification code that is missing, wrong or expired.</summary>
        public const int TOKEN_NULL = -10005;
        public const int ACCOUNT_EMPTY = -10201;
        public const int ACCOUNT_LENGTH_OVERFLOW = -10202;
        public const int ACCOUNT_TYPE_ERROR = -10203;
        public const int NICK_NAME_OVERFLOW = -10204;
        public const int NICK_NAME_TYPE_ORDER = -10205;
        public const int INTRO_COUNT_OVERFLOW = -10206;
        public const int NOT_ALLOW_PRAISE_SELF = -10210;
        /// <summary>Unknown command, or a command this stand-in does not carry out.</summary>
        public const int CMD_EXCEPTION = -99997;
        /// <summary>An upload without its file, or with a file that is not what it should be.</summary>
        public const int MEDIA_EXCEPTION = -99998;
        /// <summary>A request that cannot be read, or a failure inside the stand-in.</summary>
        public const int SYSTEM_EXCEPTION = -99999;
    }

    /// <summary>Login types from the client's AccountLoginType enum (LoginMessage.type).</summary>
    public static class LoginType
    {
        public const int Guest = -2;
        public const int Registered = 0;
        public const int PC_QQ = 1;
        public const int PC_WeiChat = 2;
        public const int QQ = 3;
        public const int WeChat = 4;
        public const int Telephone = 5;
        public const int Email = 6;
    }

    /// <summary>Register types from the client's AccountRegisterType enum (RegisterMessage.type).</summary>
    public static class RegisterType
    {
        public const int Account = 1;
        public const int Telephone = 2;
        public const int Email = 3;
    }

    /// <summary>A command refused with one of the error codes; becomes the reply {cmd, errCode, err, message: null}.</summary>
    public class CommandError : System.Exception
    {
        public int Code { get; }

        public CommandError(int code, string message) : base(message)
        {
            Code = code;
        }
    }
}
