using System.Linq;
using Xunit;
using static Game.Tests.EditorTests;

namespace Game.Tests
{
    /// <summary>Objects placed from the editor's palette on a new level, saved, reopened and test-played, through the host: each run
    /// ends with the sounds it started (the runner's death, each sound trigger it passed) and a music line.</summary>
    [Collection("Player")]
    public class PlacedObjectTests
    {
        /// <summary>My levels, then the level opened again in the editor, in its first view.</summary>
        static readonly string[] Reopen = { "click " + Bar + "Return(Clone)", "until " + List + "Content/file_item2/buttons/editBtn",
            "click " + List + "Content/file_item2/buttons/editBtn", "until " + Bar + "Save(Clone)", "wait 30" };

        /// <summary>A test play until the runner's death brings the editor back.</summary>
        static readonly string[] Dies = { "sounds", "click " + Bar + "Play(Clone)", "wait 20", "until " + Bar + "Save(Clone) 900", "sounds", "music" };

        /// <summary>A press on a cell dragged to another (the start point moved), then saved.</summary>
        static string[] Move(int column, int row, int toColumn, int toRow)
        {
            return new[] { "press " + Cell(column, row), "drag " + Cell(toColumn, toRow), "release", "click " + Bar + "Save(Clone)" };
        }

        /// <summary>Each run's part of the output: whether the runner died, how many sound triggers it passed.</summary>
        static (bool Died, int Triggers)[] Runs(string output)
        {
            return output.Split("\nmusic: ").SkipLast(1).Select(r => (r.Contains("sound: die "), r.Split("sound: sound_trigger ").Length - 1)).ToArray();
        }

        /// <summary>On a floor of stone (row 2, the start point above it): a damage block at x 3, a flamethrower in the floor at x 8 and
        /// a giant block over x 14 and 15 that falls when the runner comes near; a sound trigger after each. Each run starts after
        /// the hazard before: the runner dies at the next, before its trigger.</summary>
        [Fact]
        public void TheDamageBlockTheFlamethrowerAndTheGiantBlockEachEndARun()
        {
            string data = AccountTests.Seed("Maker");
            string[] level = new[] { "press " + Cell(0, 2), "drag " + Cell(0, 3), "release", "click " + Item(2), "press " + Cell(0, 2), "drag " + Cell(18, 2), "release" }.Concat(Place(16, 3, 3)).Concat(Place(15, 14, 6))
                .Concat(Page(3)).Concat(Place(14, 8, 2)).Concat(Place(13, 5, 3)).Concat(new[] { "press " + Cell(11, 3), "release",
                "press " + Cell(17, 3), "release", "click " + Bar + "Save(Clone)" }).ToArray();
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(level).Concat(Reopen).Concat(Dies)
                .Concat(Reopen).Concat(Move(0, 3, 4, 3)).Concat(Dies).Concat(Reopen).Concat(Move(4, 3, 10, 3)).Concat(Dies).ToArray());
            Assert.Equal(new[] { (true, 0), (true, 1), (true, 1) }, Runs(output));
            string[] objects = Objects(Assert.Single(Levels(data)));
            Assert.Contains("161@3,3", objects);
            Assert.Contains("162@8,2", objects);
            Assert.Contains("160@14,6 15,6 14,7 15,7", objects);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
