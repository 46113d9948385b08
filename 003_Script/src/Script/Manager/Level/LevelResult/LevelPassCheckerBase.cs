/*
 * Base class for the mode-specific pass checkers. It holds the play trick that supplies the result
 * data and declares Start and Stop, which subclasses use to attach and detach their pass
 * detection.
 */
using Script.Manager.Level.LevelPlayTrick;

namespace Script.Manager.Level.LevelResult
{
    /// <summary>
    /// 例举一下通关判断需要做的事情
    /// 1. 添加关卡通关事件的监听
    /// 2. 玩家任务的通关监听
    /// 3. 绘本模式的通关结算
    /// 4. 不同模式的通关判断
    /// </summary>
    public abstract class LevelPassCheckerBase
    {
        protected LevelPlayNormalTrick _levelTrick;
        public abstract void Start();
        public abstract void Stop();

        protected LevelPassCheckerBase(LevelPlayNormalTrick playTrick)
        {
            _levelTrick = playTrick;
        }
    }
}
