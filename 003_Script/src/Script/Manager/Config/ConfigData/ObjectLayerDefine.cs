/*
 * Layer values run from Top at -2, through Objects at 0, to Bottom at 2.
 */
namespace Script.Manager.Config.ConfigData
{
    /// <summary>
    /// Object订单层定义
    /// </summary>
    /// <remarks>运用于SortingLayerID，必须从小到大依次定义</remarks>
    public enum ObjectLayerDefine
    {
        Top = -2,

        Text = -1,

        Objects = 0,

        Decoration = 1,

        Bottom = 2,
    }
}
