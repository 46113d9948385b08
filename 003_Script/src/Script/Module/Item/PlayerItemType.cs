namespace Script.Module.Item
{
    /// <summary>
    /// Only member, so it is also the default value, 0.
    /// </summary>
    public enum PlayerItemType
    {
        /// <summary>
        /// 限定磨姆瓶子
        /// </summary>
        RareReward
    }
}
