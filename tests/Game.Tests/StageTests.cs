/*
 * Tests of the stage from a freshly reset and started app: camera dragging clamped to a lock area,
 * the column range, mapping world points to grid cells, and the gizmos built under Stage/Gizmos.
 * Apps.Reset comes first in each test so no state is carried over between tests.
 */
using System.Collections.Generic;
using System.Linq;
using UgcCore.ObjectCore.Data;
using UgcCore.StageCore.Gizmos;
using UgcCore.StageCore.Gizmos.Renderer;
using UgcCore.StageCore.StageGizmos;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Player")]
    public class StageTests
    {
        // View 17.78 x 10. A lock area larger than the view keeps the camera inside it; a smaller one centres it.
        [Theory]
        [InlineData(-2f, 0f, 100f, 20f, 3f, 2f, 9.889f, 7f)]
        [InlineData(-2f, 0f, 100f, 20f, -100f, -100f, 6.889f, 5f)]
        [InlineData(-2f, 0f, 100f, 20f, 1000f, 1000f, 89.111f, 15f)]
        [InlineData(0f, 0f, 10f, 5f, 3f, 2f, 5f, 2.5f)]
        public void DragKeepsTheViewInsideTheLockArea(float x, float y, float w, float h, float dx, float dy, float cx, float cy)
        {
            Apps.Reset();
            var app = Apps.Start();
            app.AppStage.ResetViewArea(x, y, w, h);
            app.AppStage.ResetViewArea(0, 0, 0, 50);

            // The first drag at zero sets the start point, and the second moves by (dx, dy). In
            // the first case the camera centre ranges over x from -2 + 8.889 = 6.889 to 98 - 8.889
            // = 89.111 and over y from 5 to 15. It starts at (6.889, 5), so a drag of (3, 2) gives
            // (9.889, 7). Drags of -100 and 1000 stop at the two ends. The 10 x 5 area is smaller
            // than the view, so the camera stays at its centre.
            app.AppStage.Drag(Vector3.zero);
            app.AppStage.Drag(new Vector3(dx, dy, 9));

            Assert.Equal(cx, app.AppCamera.GetPosition().x, 3);
            Assert.Equal(cy, app.AppCamera.GetPosition().y, 3);
        }

        [Fact]
        public void ColumnsStayWithinTheConfiguredRangeAndMoveTheRightEdge()
        {
            Apps.Reset();
            var stage = Apps.Start().AppStage;

            // 5000 columns are cut to a right edge of 3000, and an enlargement of -5000 leaves
            // 100.
            stage.SetColumnCount(5000);
            Assert.Equal(3000, stage.GetViewArea().xMax);
            stage.EnlargeColumn(-5000);
            Assert.Equal(100, stage.GetEnlargeColumn());
        }

        // Cells are 1 unit; negative coordinates go one cell down.
        [Theory]
        [InlineData(3.2f, 2.7f, 3, 2, true, true)]
        [InlineData(0.5f, 1.5f, 0, 1, true, false)]
        [InlineData(-0.5f, 5f, -1, 5, false, false)]
        [InlineData(3000f, 5f, 3000, 5, false, false)]
        [InlineData(5f, 20f, 5, 20, false, false)]
        public void WorldPointsMapToCellsOfTheGridAndEditArea(float x, float y, int cx, int cy, bool inGrid, bool editable)
        {
            Apps.Reset();
            var stage = Apps.Start().AppStage;

            // Coordinates are floored, so -0.5 becomes -1. Of these cells only (3, 2) and (0, 1)
            // lie in the grid, and only (3, 2) lies in the edit area.
            Vector2 cell = stage.GetRefGridPointByWorldPosition(new Vector3(x, y));

            Assert.Equal(new Vector2(cx, cy), cell);
            Assert.Equal(inGrid, stage.IsPointInRefGrid(cell));
            Assert.Equal(editable, stage.IsPointInStageEditArea(cell));
            // The grid position is the cell centre, with z passed through unchanged: (3.2, 2.7, 4)
            // gives (3.5, 2.5, 4).
            Assert.Equal(new Vector3(cx + 0.5f, cy + 0.5f, 4), stage.GetGridPositionAtPosition(new Vector3(x, y, 4)));
        }

        [Fact]
        public void GizmosAreBuiltOncePerTypeAndDrawOnTheFrameLoop()
        {
            Apps.Reset();
            var stage = Apps.Start().AppStage;
            var track = stage.GetGizmos<StageGizmosTrack>();
            stage.AddGizmos(new StageGizmosTrack());
            Transform gizmos = GameObject.Find("Stage").transform.Find("Gizmos");

            // Adding a second track gizmo leaves the existing instance in place, and the child
            // order shows no extra child was built for it.
            Assert.Same(track, stage.GetGizmos<StageGizmosTrack>());
            Assert.Equal(new[] { "Track", "RefGrid", "MusicProgressBar", "LocateArea" },
                Enumerable.Range(0, gizmos.childCount).Select(i => gizmos.GetChild(i).name));
            stage.SuspendGizmosVisible();
            Assert.False(gizmos.GetChild(0).gameObject.activeInHierarchy);
            stage.ResumeGizmosVisible();
            Assert.True(gizmos.GetChild(0).gameObject.activeInHierarchy);

            var locate = stage.GetGizmos<StageGizmosPreLocate>();
            Mesh mesh = GameObject.Find("LocateArea").GetComponent<MeshFilter>().mesh;
            // Each location becomes a unit quad whose corners run from the point up, right and
            // down, drawn as triangles 0,1,2 and 2,3,0 offset by 4 per quad. The later null call
            // leaves the mesh as it is.
            locate.DrawLocation(new List<LocationRenderData>
            {
                new LocationRenderData { Point = new Vector2(2, 3) },
                new LocationRenderData { Point = new Vector2(5, 1), RenderColor = Color.red },
            });
            locate.DrawLocation(null);

            Assert.Equal(new Vector3[] { new Vector3(2, 3), new Vector3(2, 4), new Vector3(3, 4), new Vector3(3, 3),
                new Vector3(5, 1), new Vector3(5, 2), new Vector3(6, 2), new Vector3(6, 1) }, mesh.vertices);
            Assert.Equal(new[] { 0, 1, 2, 2, 3, 0, 4, 5, 6, 6, 7, 4 }, mesh.triangles);
            // The second location's colour is applied to its own vertices, 4 to 7.
            Assert.Equal(Color.red, mesh.colors[7]);
            locate.Clear();
            Assert.Empty(mesh.vertices);

            var bar = stage.GetGizmos<StageGizmosMusicProgressBar>();
            var block = new Block(new GroundObjectData(1) { Position = new Vector3(3, 2) });

            // 7 frames hold 5 fixed steps of 0.02 s: 5 * 0.02 * 5 = 0.5. Track samples sit 0.5 down at z -5.
            bar.Start(10, 3, 5);
            track.ClearTrack();
            track.StartTrack(block);
            Apps.Run(5);
            block.SetPosition(new Vector2(4, 2));
            Apps.Run(2);
            bar.Stop();
            track.StopTrack();
            block.SetPosition(new Vector2(5, 2));
            Apps.Run(5);

            Assert.Equal(3.5f, bar.GetPosition().x, 4);
            // The list starts with a zero entry followed by the sampled block positions. The move
            // made after StopTrack adds nothing.
            Assert.Equal(new[] { Vector3.zero, new Vector3(3, 1.5f, -5), new Vector3(4, 1.5f, -5) }, track.GetTrackList());
            bar.Clear();
            Assert.False(gizmos.Find("MusicProgressBar").gameObject.activeSelf);
        }
    }
}
