/*
 * Checks how the current application's object holder places objects: on the stage layer that their
 * layer index picks, with their body loaded from a resource, and on a grid of unit cells per layer
 * that the point, cell, range and cover lookups read. Place creates a block and indexes it on the
 * grid; Cells lists the four cells such a block covers. Each test resets and restarts the
 * application first, because the holder belongs to the running application. The first test also
 * registers the block's resource, so only it sees the body load.
 */
using UgcCore.ObjectCore.Data;
using UgcCore.ObjectCore.Logic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>A 2 x 2 object of source 1 (Resources "obj/block") on layer 0.</summary>
    class Block : CommonObject { public Block(CoreObjectData data) : base(data) { } }

    /// <summary>
    /// Asks for layer 7, which the stage built here does not have, so the holder keeps the object
    /// but never parents or loads it.
    /// </summary>
    class Floating : CoreObject
    {
        public Floating(CoreObjectData data) : base(data) { }
        public override int GetLayerIndex() { return 7; }
    }

    [Collection("Player")]
    public class ObjectTests
    {
        /// <summary>A block centred at (x, y), indexed on the grid.</summary>
        static Block Place(float x, float y)
        {
            var holder = UgcCore.GameApplicationCore.GameApplication.CurrentApplication.ObjectHolder;
            var block = holder.CreateObject<Block>(new GroundObjectData(1) { Position = new Vector3(x, y) });
            holder.AddGridLocation(block);
            return block;
        }

        /// <summary>
        /// The four unit cells whose lower-left cell is (x, y); a 2 x 2 block centred at (4, 3)
        /// spans x 3 to 5 and y 2 to 4, so Cells(3, 2) are its cells.
        /// </summary>
        static Vector2[] Cells(float x, float y) { return new[] { new Vector2(x, y), new Vector2(x + 1, y), new Vector2(x, y + 1), new Vector2(x + 1, y + 1) }; }

        [Fact]
        public void AddedObjectGoesOnItsLayerLoadsItsBodyAndIsFoundByCellAndPoint()
        {
            Apps.Reset();
            using var roots = new TempRoots();
            // Registers the block prefab under the path the block's source loads from, before the
            // application starts.
            roots.Resource("obj/block", Apps.Prefab("block"));
            var app = Apps.Start();
            var holder = app.ObjectHolder;
            int created = 0;

            Block block = Place(4, 3);
            var floating = holder.CreateObject<Floating>(new GroundObjectData(1));
            // The handler is hooked after creation because the body loads later, during the frames
            // RunUntil drives until the count reaches 1, with 5 as its limit.
            block.ContentCreatedEvent += () => created++;
            Apps.RunUntil(() => created == 1, 5);

            // Layers sorted by index, each starting where the one before ends; the duplicate index is skipped.
            Assert.Equal(2, app.AppStage.GetLayerCount());
            Assert.Equal(10.5f, GameObject.Find("Back").transform.localPosition.z);
            Assert.Null(GameObject.Find("Again"));
            Transform container = GameObject.Find(block.GetId().ToString()).transform;
            Assert.Equal("Front", container.parent.name);
            Assert.Equal(0.5f, container.parent.localPosition.z);
            Assert.NotNull(container.Find("Body"));
            Assert.All(Cells(3, 2), c => Assert.Same(block, holder.GetObjectAtRefGrid(c, 0)));
            // (5, 2) is the column just right of the block's footprint.
            Assert.Null(holder.GetObjectAtRefGrid(new Vector2(5, 2)));
            // A point 0.005 off the centre finds the block, one 0.02 off does not.
            Assert.Same(block, holder.GetObjectAtPoint(new Vector2(4.005f, 3)));
            Assert.False(holder.HasObjectAtPoint(new Vector2(4.02f, 3)));
            // Passing the block itself as the last argument makes its own cell read as empty.
            Assert.False(holder.HasObjectAtRefGrid(new Vector2(4, 3), 0, block));
            // No layer 7: kept by the holder but never placed or loaded.
            Assert.Contains(floating, holder.GetAllObjects());
            Assert.Null(GameObject.Find(floating.GetId().ToString()).transform.parent);
            Assert.False(floating.IsCreated);
        }

        [Fact]
        public void ACellKeepsItsFirstObjectPerLayerUntilItMovesOrIsRemoved()
        {
            Apps.Reset();
            var holder = Apps.Start().ObjectHolder;
            // Both blocks land on the same four cells; the grid keeps the first, so the range and
            // cover queries return only first.
            Block first = Place(4, 3), second = Place(4, 3);

            Assert.Equal(new[] { first }, holder.GetObjectsInRange<Block>(new Vector2(5, 4), new Vector2(2, 1)));
            Assert.Equal(new CoreObject[] { first }, holder.GetCoverObjects(new Vector2(4, 3), new Vector2(2, 2), 0));

            // Moving first changes the grid only once UpdateLocation runs; updating second
            // afterwards lets it take the cells first left.
            first.SetPosition(new Vector2(10, 3));
            holder.UpdateLocation(first);
            holder.UpdateLocation(second);

            Assert.All(Cells(3, 2), c => Assert.Same(second, holder.GetObjectAtRefGrid(c, 0)));
            Assert.All(Cells(9, 2), c => Assert.Same(first, holder.GetObjectAtRefGrid(c, 0)));
            // An object's cover area is its own footprint: a block touching its lower-left corner is not in it.
            Block corner = Place(8, 1);
            Assert.Equal(new CoreObject[] { first }, holder.GetCoverObjects(first));
            Assert.True(holder.RemoveObject(corner));

            // Removed, or destroyed on its own: either way out of the lists and the grid.
            var other = Place(14, 3);
            // Removing reports true once and false when the object is already gone.
            Assert.True(holder.RemoveObject(first));
            Assert.False(holder.RemoveObject(first));
            second.Destroy();
            // The checks come after Apps.Run, which lets the destroyed block leave the holder.
            Apps.Run();
            Assert.Equal(new CoreObject[] { other }, holder.GetAllObjects());
            Assert.Null(holder.GetObjectAtRefGrid(new Vector2(3, 2)));
            Assert.Null(holder.GetObjectAtRefGrid(new Vector2(9, 2)));
            Assert.Null(GameObject.Find(first.GetId().ToString()));
            // DestroyAll empties both the object list and the grid.
            holder.DestroyAll();
            Assert.Empty(holder.GetAllObjects());
            Assert.Equal(0, holder.GetGridObjectCount());
        }
    }
}
