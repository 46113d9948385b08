namespace Script.Interfaces
{
    /// <summary>
    /// 复活点接口
    /// </summary>
    public interface IReviveRestore
    {
        /**
         * 复原到游戏状态
         */
        void RestoreToPlay();

        /// <summary>
        /// 当前被触发的时间，相对于游戏开始的帧数
        /// </summary>
        /// <returns></returns>
        int GetTriggeredFrame();
    }
}
