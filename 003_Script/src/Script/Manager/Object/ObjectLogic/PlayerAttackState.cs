namespace Script.Manager.Object.ObjectLogic {
    /// <summary>
    /// 玩家攻击状态
    /// </summary>
    public enum PlayerAttackState
    {
        /// <summary>
        /// Default value, 0, is the state with no attack.
        /// </summary>
        None,       //无状态
        Sword,      //剑
        Shoot,      //远程
    }
}
