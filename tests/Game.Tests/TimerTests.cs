/*
 * Timers run on the app's frame loop: a delay created with the true flag runs on update ticks,
 * which advance even while timeScale is 0, and one created without it waits for time to run.
 */
using System.Collections.Generic;
using UgcCore.TimerCore;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Player")]
    public class TimerTests
    {
        // Update ticks are 1/60 s: a delay of 0.04 has run out after the third tick and fires on the fourth.
        [Fact]
        public void DelayFiresOnceOnTheTickAfterItsTimeRunsOut()
        {
            Apps.Reset();
            Apps.Start();
            var fired = new List<int>();
            var timer = new TimerDelay(0.04f, () => fired.Add(Time.frameCount), true);
            timer.Start();
            // Starting twice still gives a single firing, and the timer is no longer started once
            // it has fired.
            timer.Start();

            Apps.Run(10);

            Assert.Equal(new[] { 4 }, fired);
            Assert.False(timer.IsStart);
        }

        [Fact]
        public void UpdateTimersRunWhileTimeIsStoppedFixedOnesDoNot()
        {
            Apps.Reset();
            Apps.Start();
            int update = 0, fixedTicks = 0;
            new TimerDelay(0.04f, () => update++, true).Start();
            // With no flag this timer waits even at delay 0, and it fires exactly once when
            // timeScale returns to 1.
            new TimerDelay(0f, () => fixedTicks++).Start();
            Time.timeScale = 0f;

            Apps.Run(5);
            Assert.Equal(1, update);
            Assert.Equal(0, fixedTicks);
            Time.timeScale = 1f;
            Apps.Run(5);
            Assert.Equal(1, fixedTicks);
        }

    }
}
