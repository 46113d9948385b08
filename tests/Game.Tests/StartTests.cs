/*
 * Runs the host twice on one new data folder: the first start copies resources into persistent
 * storage and reaches the login panel, and the second finds them there and only compares versions.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
    [Collection("Player")]
    public class StartTests
    {
        [Fact]
        public void FirstStartUnpacksAndShowsTheLoginScreenSecondStartSkipsTheUnpack()
        {
            string data = Host.NewDataFolder();
            string first = Host.Run(data, "until Canvas/LayerWindow/LoginPanel(Clone)", "screen");
            Assert.Contains("copy to local res", first);
            Assert.True(File.Exists(Path.Combine(data, "persistent", "storage", "data", "config_data", "ui_list_data.asset")));
            Assert.Contains("    LoginPanel(Clone)", first);
            Assert.Contains("VersionText: 1.0.0", first);
            Assert.DoesNotContain("Exception", first);

            // The same folder is reused, so the copy is skipped and the version comparison is
            // logged instead.
            string second = Host.Run(data, "until Canvas/LayerWindow/LoginPanel(Clone)", "screen");
            Assert.DoesNotContain("copy to local res", second);
            Assert.Contains("compare version:1,1", second);
            Assert.Contains("    LoginPanel(Clone)", second);
        }
    }
}
