/*
 * Four block drawing modes, numbered 0 to 3 in declared order.
 */
namespace Script.GameEditor.Operation.Params
{
    /// <summary>
    /// 方块绘制模式
    /// </summary>
    public enum BlockDrawMode
    {
        Single = 0,
        CustomDraw = 1,
        Multiple = 2,
        Group = 3,
    }
}
