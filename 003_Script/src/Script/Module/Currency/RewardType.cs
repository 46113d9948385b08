/*
 * Reward flags start at one, so zero matches neither member.
 */
namespace Script.Module.Currency
{
    public enum RewardType
    {
        RewardEnable = 1,
        RewardDisable = 2
    }
}
