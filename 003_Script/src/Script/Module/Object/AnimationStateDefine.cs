using UnityEngine;
using Script.Module.Object;

namespace Script.Module.Object
{
    /// <summary>
    /// Declaration order sets the numeric values, so insert new states at the end to keep existing
    /// values.
    /// </summary>
    public enum AnimationStateDefine
    {
        Idle,
        /// <summary>
        /// 跑步
        /// </summary>
        Running,
        /// <summary>
        /// 罗布：跑步 (强化跑步)
        /// </summary>
        RobRunning,
        /// <summary>
        /// 急速跑
        /// </summary>
        FastRunning,
        /// <summary>
        /// 跳
        /// </summary>
        Jump,
        /// <summary>
        /// 罗布：跳
        /// </summary>
        RobJump,
        /// <summary>
        /// 罗布：跳下落
        /// </summary>
        RobJunpDown,
        /// <summary>
        /// 下落
        /// </summary>
        Falling,
        /// <summary>
        /// No comment of its own, but it sits between Falling and DownRolling.
        /// </summary>
        WalkingDown,
        /// <summary>
        /// 下落滚动
        /// </summary>
        DownRolling,
        /// <summary>
        /// Six spring states, a fall and a rise for each strength: small, big and super.
        /// </summary>
        SmallSpringJumpDown,
        BigSpringJumpDown,
        SuperSpringJumpDown,
        SmallSpringJump,
        BigSpringJump,
        SuperSpringJump,
        Airplane,
        Slide,
        RobSlide,
        RopeUp,
        RopeDown,
        /// <summary>
        /// 地面攻击准备
        /// </summary>
        GroundAttack,
        /// <summary>
        /// 地面攻击1
        /// </summary>
        GroundAttack1,
        /// <summary>
        /// 地面攻击2
        /// </summary>
        GroundAttack2,
        /// <summary>
        /// 地面攻击3
        /// </summary>
        GroundAttack3,
        /// <summary>
        /// These four attacks follow the grounded combo steps GroundAttack1 to GroundAttack3.
        /// </summary>
        AirAttack,
        AttackSliding,
        AttackRob,
        AttackAirRob,
        /// <summary>
        /// The death states come last. The Death enum below gives the cause.
        /// </summary>
        Dead,
        DeathUp,
        DeathFall,
        NipDeathUp,
        NipDeathDown,
        /// <summary>
        /// Armed states, from Aim1 to FeverRuningOnFly: AnimationControl3 shows the weapon for
        /// every state in that range.
        /// </summary>
        Aim1,
        FeverRuningOnFly,
    }

    public enum Death
    {
        /// <summary>
        /// Default value, 0, used when no cause is known.
        /// </summary>
        Unknown,
        /// <summary>
        /// 伤害
        /// </summary>
        Damage,
        /// <summary>
        /// 罗布：vs磨姆，被攻击击中
        /// </summary>
        nip,
        /// <summary>
        /// 掉落
        /// </summary>
        fall
    }
}
