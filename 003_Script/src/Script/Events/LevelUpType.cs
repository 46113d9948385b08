/*
 * Three level-up kinds numbered 0 to 2, with None as 0.
 */
namespace Script.Events
{
    public enum LevelUpType
    {
        None = 0,
        NewProcess = 1,
        Checkpoint = 2,
    }
}
