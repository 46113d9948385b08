/*
 * Declares global gameplay enums and one serializable id-name pair. PhysicsDamageSide is a
 * bit-flag set, and UpDownLeftRight combines all four sides: 1 | 2 | 4 | 8 = 15.
 */
using System;

public enum PC2DAddOrRemoveCameraTarget
{
    Add = 0,
    Remove = 1,
}

[Flags]
public enum PhysicsDamageSide
{
    None = 0,
    Up = 1,
    Left = 2,
    Down = 4,
    Right = 8,
    UpDownLeftRight = Up | Left | Down | Right,
}

public enum PickType
{
    Other = 0,
    Block = 1,
    Damage = 2,
}

public enum ShotMode
{
    LinearShot = 0,
}

[Serializable]
public struct SuperContinuousBlockSettingPair
{
    public int id;
    public string name;
}
