namespace Script.Module.Effects
{
    /// <summary>
    /// 特效ID
    /// </summary>
    public enum EffectDefine
    {
        /// <summary>
        /// IDs start at 1, so 0 is not an effect.
        /// </summary>
        JumpDust = 1,
        GroundDust = 2,
        /// <summary>
        /// 速度线
        /// </summary>
        HighSpeedScreenLine = 3,
        /// <summary>
        /// 点击特效
        /// </summary>
        ClickScreenEffect = 4
    }
}
