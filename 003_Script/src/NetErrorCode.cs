/// <summary>
/// 网络错误码
/// </summary>
public enum NetErrorCode
{
    /// <summary>
    /// Every code is negative, and the values come in blocks: -10001 to -10021 here, then -101xx,
    /// -102xx and -9999x.
    /// </summary>
    PASSWORD_ERROR = -10001,
    ACCOUNT_NOT_EXIST = -10002,
    ACCOUNT_EXIST = -10003,
    USER_SESSION_NULL = -10004,
    TOKEN_NULL = -10005,
    LEVEL_COUNT_OVERFLOW = -10006,
    STEAM_LOGIN_FAILED = -10007,
    STEAM_PAY_FAILED = -10008,
    STEAM_RECHANGE_CONF_ERROR = -10009,
    STEAM_USER_NOT_OWNER = -10010,
    STEAM_ORDER_ALREADY_COMMIT = -10011,
    SHOP_GOODS_NO_ID = -10012,
    GOODS_NO_ID = -10013,
    GOODS_COUNT_OVERFLOW = -10014,
    COIN_NOT_ENOUGH = -10015,
    DIAMOND_NOT_ENOUGH = -10016,
    CURRENCY_NOT_DEFINE = -10017,
    NO_THIS_GOODS = -10018,
    GOODS_NOT_ROLE_SKIN = -10019,
    GOODS_NOT_PLANE_SKIN = -10020,
    GOODS_NOT_CLOTHING = -10021,
    /// <summary>
    /// The second block runs from -10100 to -10102.
    /// </summary>
    NOT_FOUND_ORDER = -10100,
    REQUEST_TIMEOUT = -10101,
    REQUEST_EXCEPTION = -10102,
    /// <summary>
    /// The third block starts at -10201; -10200 belongs to MM1 further down.
    /// </summary>
    ACCOUNT_EMPTY = -10201,
    ACCOUNT_LENGTH_OVERFLOW = -10202,
    ACCOUNT_TYPE_ERROR = -10203,
    NICK_NAME_OVERFLOW = -10204,
    NICK_NAME_TYPE_ORDER = -10205,
    INTRO_COUNT_OVERFLOW = -10206,
    BBS_EMPTY = -10207,
    BBS_COUNT_OVERFLOW = -10208,
    ACCOUNT_NOT_ALLOW_BBS = -10209,
    NOT_ALLOW_PRAISE_SELF = -10210,
    NOT_CONTACT_SELF = -10211,
    DUMPLICATE_CONTACT = -10212,
    /// <summary>
    /// These three codes sit at the far end of the range, -99997 to -99999.
    /// </summary>
    CMD_EXCEPTION = -99997,
    MEDIA_EXCEPTION = -99998,
    SYSTEM_EXCEPTION = -99999,
    /// <summary>
    /// From here on, entries are not in value order: MM1 is -10200, while MM7 and MM9 go back to
    /// -10026 and -10027. Scanning in declaration order therefore does not give value order.
    /// </summary>
    MM1 = -10200,
    MM2 = -10213,
    MM3 = -10214,
    MM4 = -10220,
    MM5 = -10221,
    MM6 = -10222,
    MM7 = -10026,
    MM8 = -10223,
    MM9 = -10027,
    MM10 = -10224,
    MM11 = -10225,
    MM12 = -10226,
    MM13 = -10227,
    MM14 = -10228,
    MM15 = -10229,
    MM16 = -10230,
    MM17 = -10231,
    MM18 = -10232,
    MM19 = -10233,
    MM20 = -10234,
    MM21 = -10235,
    MM22 = -10236,
    MM23 = -10237,
    /// <summary>
    /// -10246 follows the -1022x and -1023x codes. No member has a value from -10238 to -10245, so
    /// casting one of those values to this enum gives an unnamed value.
    /// </summary>
    SENSITIVE_WORD = -10246,
}
