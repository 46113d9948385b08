using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>Key lines through the host: the keyboard executor hands them to GameState and the current mode.</summary>
    [Collection("Player")]
    public class KeyTests
    {
        [Fact]
        public void TheReferenceLineKeyInTheEditorFlipsTheGridSettingAndSavesIt()
        {
            string data = AccountTests.Seed("Maker");
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(EditorTests.CreateLevel("Keys")).Concat(new[] { "key L", "wait 5" }).ToArray());
            string saved = Directory.GetFiles(data, "setting_user_data", SearchOption.AllDirectories).Single();
            Assert.Contains("\"isShowGrid\":false", File.ReadAllText(saved));
            Assert.DoesNotContain("Exception", output);
        }
    }
}
