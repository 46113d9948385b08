namespace Script.Manager.Game.State.GameStateImplement
{
    /// <summary>
    /// 空游戏状态，相当于游戏开始情况下的初始默认游戏状态
    /// </summary>
    public class GameStateEmpty : GameStateBase
    {
    }
}
