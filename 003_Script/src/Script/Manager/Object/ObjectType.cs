/*
 * Object kinds with fixed numeric IDs: Other is -1, Player 0, Block 1, and each unassigned member
 * after Block counts up by one from the one before it. CustomSkinDecoration therefore lands on 38,
 * and the explicit 40 below pins the values that follow.
 */
namespace Script.Manager.Object
{
    public enum ObjectType {
        Other = -1,
        Player = 0,
        Block = 1,
        GiantBlock,
        Enemy,
        Spring,
        Platform,
        Reward,
        EditStartPoint,
        Rope,
        DamageBlock,
        Damager,
        Flamethrower,
        Decoration,
        SoundTrigger,
        BreakableStone,
        EditablePlatform,
        DecoDirection,
        Twinkle,
        Voice,
        Shake,
        CustomSkinBlock,
        JumpPoint,
        FlyEntry,
        HumanEntry,
        TextBlock,
        CombatEntry,
        CombatExit,
        CustomSkinDamager,
        ColorBlock,
        BeatBlock,
        CustomBlock,
        SpeedBlock,
        ContinuousBlock,
        UpDownPlatform,
        StretchableWall,
        BottomTextBlock,
        CustomSymbolBlock,
        SuperSpring,
        CustomSkinDecoration,
        /// <summary>
        /// Explicit 40 skips 39, so no member holds 39; inserting a member above this line would
        /// shift every implicit value before it.
        /// </summary>
        SuperContinuousBlock = 40,
        SuperContinuousBlockController = 41,
        UgcBlock,
        Boss,
        CustomSkinGiantBlock,
        CustomSkinSpringBlock,
        CustomSkinRewardBlock,
        CustomSkinPlatformBlock,
        CustomSkinEnemy,
        CustomSkinDamageBlock,
        CustomSkinBreakableStone,
        CustomSkinFlamethrower,
        CustomSkinUpDownPlatform,
        EndPoint,
        ShootoutModeEntry,
        ReviveCheckPoint,
        CustomSkinBoss,
        /// <summary>
        /// Counting on from 41, UgcBlock is 42 and EditableBoss is 57.
        /// </summary>
        EditableBoss,
        /// <summary>
        /// 新增工具类物体时，在此处定义，避免与已删除物体ID冲突。
        /// </summary>
        Turret = 501,
        GroupBlock = 999,
    }
}
