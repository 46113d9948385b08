/// <summary>
/// Player run speed level; the value indexes PhysicsPlayerSettings.speedList, so Level1 is 0.
/// </summary>
public enum SpeedLevel
{
    Level1 = 0,
    Level2 = 1,
    Level3 = 2,
    Level4 = 3,
    Level5 = 4,
}
