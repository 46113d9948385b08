using Xunit;

namespace Game.Tests
{
    /// <summary>The fly and human entries in a run: the Sky level, played from the main screen through the host.</summary>
    [Collection("Player")]
    public class FlyTests
    {
        const string Jump = "press 1460 390", LevelUp = "Canvas/LayerTop/LevelUpPanel(Clone)/";

        /// <summary>Sky: the fly entry at x 3, spikes from x 8 to 19 (too long a row for a jump), the human entry at x 23, a
        /// spike at x 30. The press held for 33 frames after the fly entry lifts the runner, the release lets it sink onto the
        /// ground by the human entry; a tap then jumps the last spike (in flight a tap barely lifts it).</summary>
        [Fact]
        public void AHeldPressFliesTheRunnerOverTheSpikesAndAfterTheHumanEntryATapJumpsAgain()
        {
            string data = AccountTests.Seed("Runner");
            string output = RunObjectTests.Play(data, 7, new[] { "wait 140", Jump, "wait 33", "release", "wait 103", Jump, "release",
                "until " + LevelUp + "ConfirmBtn" });
            Assert.Contains("AdventureData {\"gameLevelId\":1007,\"rareNum\":0,\"commonNum\":0,\"schedule\":100} -> ok", output);
            Assert.Equal(1, output.Split("AdventureData {").Length - 1);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
