/*
 * Two boss action states; Idle is zero and the default, then Attack.
 */
namespace Script.UILogic.BossBlockEdit
{
    public enum BossActionState
    {
        Idle,
        Attack,
    }
}
