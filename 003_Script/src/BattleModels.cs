using UnityEngine;

public enum BossTriggerWay
{
    /// <summary>
    /// None is -1, so the real trigger ways keep 0 to 2.
    /// </summary>
    None = -1,
    Vertical = 0,
    Horizontal = 1,
    Area = 2,
    BattleStart = 3,
    DelayFromBattleStart = 4,
}

public enum LevelDifficulty
{
    None,
    Soeasy, //new easy
    Easy,   //new normal
    Normal, //new difficult
    Difficult,//new veryDifficult
    VeryDifficult,//new demon
    Demon,
    Crazy,

    /// <summary>
    /// Count must stay last; its value is the number of entries above it, None included.
    /// </summary>
    Count
}

public enum LevelTagType
{
    None,
    One,
    Two,
    Three,

    Count
}
