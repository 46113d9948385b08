/*
 * Two values for the player's plane state; None is zero, so it is the default.
 */
namespace Script.Manager.Object.ObjectLogic {
    /// <summary>
    /// 玩家飞机状态
    /// </summary>
    public enum PlayerPlaneState
    {
        None,
        Plane,
    }
}
