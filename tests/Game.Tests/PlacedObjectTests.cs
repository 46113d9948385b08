using System.Linq;
using System.Text.Json.Nodes;
using Xunit;
using static Game.Tests.EditorTests;

namespace Game.Tests
{
    /// <summary>Objects placed from the editor's palette on a new level, saved, reopened and test-played, through the host: each run
    /// ends with the sounds it started (the runner's death, each sound trigger it passed) and a music line.</summary>
    [Collection("Player")]
    public class PlacedObjectTests
    {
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

        /// <summary>A start point raised onto a short floor of stone (row 2) with a flamethrower set in it at x 5; on the ground after
        /// it a revive checkpoint, a fly entry and a human entry on the way to a damage block at x 15; a giant block over x 20 and 21
        /// that falls when the runner comes near; a shoot-out entry, a breakable stone, a speed block and a turret at x 29. Each
        /// run starts after the hazard before, just ahead of a sound trigger, and ends at the next hazard, before the trigger after
        /// it.</summary>
        [Fact]
        public void TheFlamethrowerTheDamageBlockTheGiantBlockAndTheTurretEachEndARun()
        {
            string data = AccountTests.Seed("Maker");
            string[] level = new[] { "press " + Cell(0, 2), "drag " + Cell(0, 3), "release", "click " + Item(2), "press " + Cell(0, 2),
                "drag " + Cell(4, 2), "release", "press " + Cell(6, 2), "drag " + Cell(9, 2), "release" }.Concat(Place(13, 26, 2))
                .Concat(Place(14, 27, 2)).Concat(Place(16, 15, 2)).Concat(Place(15, 20, 5)).Concat(Page(3)).Concat(Place(14, 5, 2))
                .Concat(Place(6, 11, 2)).Concat(Place(11, 12, 2)).Concat(Place(12, 13, 2)).Concat(Place(9, 25, 2)).Concat(Place(8, 29, 2))
                .Concat(Place(13, 8, 3)).Concat(new[] { "press " + Cell(18, 2), "release", "press " + Cell(24, 2), "release",
                "press " + Cell(31, 2), "release", "click " + Bar + "Save(Clone)" }).ToArray();
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(level).Concat(Reopen).Concat(Dies)
                .Concat(Reopen).Concat(Move(0, 3, 6, 3)).Concat(Dies).Concat(Reopen).Concat(Move(6, 3, 16, 2)).Concat(Dies)
                .Concat(Reopen).Concat(Move(16, 2, 22, 2)).Concat(Dies).ToArray());
            Assert.Equal(new[] { (true, 0), (true, 1), (true, 1), (true, 1) }, Runs(output));
            Assert.Equal(new[] { "151@29,2", "152@25,2 25,3", "153@26,2", "155@27,2", "156@12,2 12,3", "157@13,2 13,3",
                "160@20,5 21,5 20,6 21,6", "161@15,2", "162@5,2", "41@11,2 11,3" },
                Objects(Assert.Single(Levels(data))).Where(o => !o.StartsWith("2@") && !o.StartsWith("158@")));
            Assert.DoesNotContain("Exception", output);
        }

        /// <summary>The full-screen controls of a run; the screen point of their jump button, which a finger holds down.</summary>
        const string Controls = "Canvas/LayerMain/ControllerBtn(Clone)/Parkour/model0/FullScreen/", JumpButton = "1460 390";

        /// <summary>On the ground: a combat entry at x 2, an enemy at x 5, a combat exit at x 7, an enemy at x 11; a jump point at x 19
        /// high above the ground and a wall 5 high at x 23; high up, on a floor of row 5, an up-down platform over x 4 to 6, a wall
        /// 1 high at x 8 and a block at x 14. A sound trigger after each enemy and wall (two on the high floor). The runner that holds
        /// the jump is thrown over the wall by the jump point; the platform lifts the runner on it over its wall, and once its
        /// direction bar is tapped it sinks with the runner instead, which ends the run at the floor after it (a runner that fell from the
        /// high floor would hear the trigger after the combat exit); the runner that strikes on its way strikes the first enemy down
        /// with the combat entry's sword, which the exit takes, so the second kills it.</summary>
        [Fact]
        public void TheJumpPointTheUpDownPlatformAndTheCombatExitChangeTheRunner()
        {
            string data = AccountTests.Seed("Maker");
            string[] level = new[] { "click " + Item(2), "press " + Cell(0, 5), "drag " + Cell(3, 5), "release", "press " + Cell(7, 5),
                "drag " + Cell(13, 5), "release", "press " + Cell(8, 6), "release", "press " + Cell(14, 6), "release", "press " + Cell(23, 2),
                "drag " + Cell(23, 6), "release" }.Concat(Page(2)).Concat(Place(5, 5, 5)).Concat(Page(3).Skip(1)).Concat(Place(10, 2, 2))
                .Concat(Place(7, 5, 2)).Concat(new[] { "press " + Cell(11, 2), "release" }).Concat(Place(16, 7, 2)).Concat(Place(15, 19, 4))
                .Concat(Place(13, 9, 2)).Concat(new[] { "press " + Cell(12, 2), "release", "press " + Cell(27, 2), "release", "press " + Cell(11, 6),
                "release", "press " + Cell(13, 6), "release", "click " + Bar + "Save(Clone)" }).ToArray();
            string[] jumps = { "sounds", "click " + Bar + "Play(Clone)", "wait 20", "press " + JumpButton, "wait 60", "release", "wait 200",
                "sounds", "music", "click " + Bar + "Play(Clone)", "wait 30" };
            string[] strikes = new[] { "sounds", "click " + Bar + "Play(Clone)", "wait 20" }
                .Concat(Enumerable.Repeat(new[] { "click " + Controls + "attack", "wait 8" }, 25).SelectMany(x => x)).Concat(Dies.Skip(3)).ToArray();
            string output = Host.Run(data, AccountTests.TypedLogin.Concat(CreateLevel("Hills")).Concat(level).Concat(Reopen)
                .Concat(Move(0, 2, 14, 2)).Concat(jumps).Concat(Reopen).Concat(Move(14, 2, 0, 6)).Concat(Dies).Concat(Reopen)
                .Concat(new[] { "press " + Cell(5, 5), "release", "click " + Bar + "Save(Clone)" }).Concat(Dies)
                .Concat(Reopen).Concat(Move(0, 6, 0, 2)).Concat(strikes).ToArray());
            Assert.Equal(new[] { (false, 1), (true, 2), (true, 0), (true, 1) }, Runs(output));
            string saved = Assert.Single(Levels(data));
            Assert.Equal(new[] { "154@2,2 2,3", "163@19,4", "164@4,5 5,5 6,5", "165@7,2 7,3", "70@11,2", "70@5,2" },
                Objects(saved).Where(o => !o.StartsWith("2@") && !o.StartsWith("158@")));
            Assert.Equal(1, (int)JsonNode.Parse((string)Read(saved, "data.uld")["ObjectDataList"].AsArray()
                .Single(o => (int)o["SrcId"] == 164)["ObjectData"])["DirectionIndex"]);
            Assert.DoesNotContain("Exception", output);
        }
    }
}
