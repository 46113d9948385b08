using System;
using System.Reflection;
using Script.Manager.Level;
using UgcCore.TimerCore;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level's clock (LevelTime, whose fixed count the blocks keep as their trigger frame) across a replay.</summary>
    [Collection("Player")]
    public class ReplayTests
    {
        /// <summary>A replay starts the level again (LevelStartEvent) with no quit between: the clock still counts one a fixed step.</summary>
        [Fact]
        public void AfterAReplayTheLevelClockCountsOneAFixedStep()
        {
            Apps.Reset();
            LevelTime.Init();
            var start = (Action)typeof(LevelManager).GetField("LevelStartEvent", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(LevelManager.GetInstance());
            start();
            start();
            for (int i = 0; i < 10; i++) Timer.OnFixedUpdate(0.02f);
            Assert.Equal(10, LevelTime.GetFixedCountSinceStart());
        }
    }
}
