/*
 * Player input contract that raises press and release events for jump and attack and reports an
 * integer control mode.
 */
using System;
using DG.Tweening;

namespace Script.Interfaces
{
    /// <summary>
    /// 玩家控制器，可跳跃、攻击
    /// </summary>
    public interface IPlayerController
    {
        event Action PressJumpEvent;
        event Action ReleaseJumpEvent;

        event Action PressAttackEvent;
        event Action ReleaseAttackEvent;

        int GetControlMode();
    }
}
