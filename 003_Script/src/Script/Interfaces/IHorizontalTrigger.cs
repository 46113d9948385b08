namespace Script.Interfaces
{
    /// <summary>
    /// 水平移动触发器 X轴上有位移
    /// </summary>
    public interface IHorizontalTrigger
    {
        /// <summary>
        /// 获取开始位置
        /// </summary>
        /// <returns></returns>
        float GetStartPosition();

        /// <summary>
        /// 跳转时，目标位置的偏移
        /// </summary>
        float HorizontalOffset { get; }

        /// <summary>
        /// 到达后的回调
        /// </summary>
        void Reached();
    }
}
