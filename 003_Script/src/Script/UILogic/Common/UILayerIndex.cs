namespace Script.UILogic.Common
{
    /// <summary>
    /// UI layer indexes as DataConfigManager sets up the canvas: 0 LayerBottom, 1 LayerMain,
    /// 2 LayerWindow, 3 LayerAlert, 4 LayerTop.
    /// </summary>
    public enum UILayerIndex
    {
        /// <summary>
        /// LayerWindow, where panels open.
        /// </summary>
        normal = 2,
        /// <summary>
        /// LayerTop, with the other prompts.
        /// </summary>
        jTips = 4,
        /// <summary>
        /// The highest layer, LayerTop.
        /// </summary>
        Max = 4,
    }
}
