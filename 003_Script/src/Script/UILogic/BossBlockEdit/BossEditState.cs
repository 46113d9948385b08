namespace Script.UILogic.BossBlockEdit
{
    public enum BossEditState
    {
        /// <summary>
        /// Default value, 0, means no editing mode is active.
        /// </summary>
        None,
        /// <summary>
        /// 添加位置
        /// </summary>
        AddPosition,
        /// <summary>
        /// 绘制轨迹
        /// </summary>
        DrawTrack,
        /// <summary>
        /// 选择触发区域
        /// </summary>
        SelectTriggerArea,
    }
}
