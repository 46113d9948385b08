/*
 * Tests for the app camera built by Apps.Start after Apps.Reset. They cover zoom levels taken from
 * a three-entry size list, moves that keep the depth at -10, the start point placed against the
 * view pads, and a config check that fails startup. They also cover following an IMove object,
 * both horizontally from a left line and vertically through zones clamped to the stage. Time moves
 * forward only through Apps.Run and Apps.RunUntil, which step a fixed number of frames.
 */
using UgcCore.ExceptionCore;
using UgcCore.Interfaces;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Player")]
    public class CameraTests
    {
        /// <summary>
        /// A stub IMove. Only its Position and its horizontal Speed reach the camera; Move and
        /// MoveTo do nothing, and its size is one unit.
        /// </summary>
        class Runner : IMove
        {
            public Vector3 Position;
            public float Speed;
            public void Move(Vector2 p) { }
            public void MoveTo(Vector2 p) { }
            public float GetVerticalSpeed() => 0;
            public float GetHorizontalSpeed() => Speed;
            public float GetCurrentHorizontalSpeed() => Speed;
            public Vector3 GetSize() => Vector3.one;
            public Vector3 GetPosition() => Position;
        }

        // ZoomSizeList {3, 5, 8}, start level 2; levels run from 0 to the list's length.
        [Theory]
        [InlineData(0, 3f, 0, 1)]
        [InlineData(3, 8f, 3, 1)]
        [InlineData(4, 5f, 2, 0)]
        [InlineData(-1, 5f, 2, 0)]
        public void SetLevelPicksTheZoomSizeWithinTheList(int level, float size, int viewLevel, int resized)
        {
            // Each case resets the app, so the starting zoom level is 2 every time and no handlers
            // are left from earlier runs.
            Apps.Reset();
            var camera = Apps.Start().AppCamera;
            int events = 0;
            // The counter shows whether SetLevel raised a resize. Out-of-range levels (4 and -1)
            // must leave size 5 and level 2 and raise no event.
            camera.CameraResizeEvent += s => events++;

            camera.SetLevel(level);

            Assert.Equal(size, camera.GetCamera().orthographicSize);
            // The view height is twice the orthographic size; for level 0 that is 6.
            Assert.Equal(2 * size, camera.GetViewSize().y);
            Assert.Equal(viewLevel, camera.GetViewLevel());
            Assert.Equal(resized, events);
        }

        [Fact]
        public void MovesKeepTheDepthAndTheStartPointSitsInsideThePadsAndFarMustPassNear()
        {
            Apps.Reset();
            var camera = Apps.Start().AppCamera;
            int moves = 0;
            camera.CameraMoveEvent += () => moves++;

            camera.Move(new Vector2(1, 2));
            // A zero move leaves the position where it is and raises no move event, which is why
            // the counter stays at 1.
            camera.Move(Vector2.zero);
            Assert.Equal(new Vector3(1, 2, -10), camera.GetPosition());
            Assert.Equal(1, moves);

            // Pads 2 (left) and 1 (bottom): the view's lower-left corner lands at (-2, -1).
            camera.ResetCameraStartPoint();
            Assert.Equal(-2f, camera.GetViewBounds().x, 4);
            Assert.Equal(-1f, camera.GetViewBounds().y, 4);

            var config = Apps.Config();
            // Setting the far plane equal to the near plane has to make Apps.Start throw
            // CoreException.
            config.GameCameraConfigData.ClippingPlaneFar = config.GameCameraConfigData.ClippingPlaneNear;
            Assert.Throws<CoreException>(() => Apps.Start(config));
        }

        [Fact]
        public void FollowWaitsForTheLeftLineThenScrollsAtTheObjectsSpeed()
        {
            Apps.Reset();
            var camera = Apps.Start().AppCamera;
            var runner = new Runner { Position = new Vector3(-8, 0), Speed = 6 };
            // The runner starts at x = -8 with speed 6, left of the left line, so for the first 5
            // frames the camera must not start moving.
            camera.StartFollow(runner);

            Apps.Run(5);
            Assert.False(camera.GetIsStartMove());
            Assert.Equal(0f, camera.GetPosition().x);

            // Left line at -8.89 + 6.5: the fixed step puts it at 4 + 6 * 0.02, LateUpdate adds 6 / 60 a frame.
            runner.Position.x = 4;
            Apps.RunUntil(camera.GetIsStartMove, 5);
            float x = camera.GetPosition().x;
            // Worked through: 4 + 8.8889 - 6.5 = 6.3889, then +0.12 from the fixed step and +0.1
            // from LateUpdate, giving 6.6089.
            Assert.Equal(4 + 8.8889f - 6.5f + 0.12f + 0.1f, x, 3);
            Apps.Run(3);
            // Three more frames at 6 / 60 each add 0.3.
            Assert.Equal(x + 0.3f, camera.GetPosition().x, 3);
            camera.Stop();
            // After Stop, two more frames must leave x unchanged.
            Apps.Run(2);
            Assert.Equal(x + 0.3f, camera.GetPosition().x, 3);
        }

        // View from y -5, lines 2, 4, 6, 8 above its bottom, stage 20 high. The object's top snaps to the top line
        // (at most 20 - 5), its bottom to the bottom line (at least 0 + 5); the upper band eases (4 fixed steps).
        [Theory]
        [InlineData(0f, 0f)]
        [InlineData(12f, 9.5f)]
        [InlineData(30f, 15f)]
        [InlineData(-3f, 5f)]
        [InlineData(1.5f, 0.0099f)]
        public void VerticalZonesMoveTheCameraWithinTheStage(float objectY, float cameraY)
        {
            Apps.Reset();
            var camera = Apps.Start().AppCamera;
            // The runner stays at x = -8, so the horizontal follow never starts and only the
            // vertical zones move the camera.
            camera.StartFollow(new Runner { Position = new Vector3(-8, objectY) });

            // Five frames are enough for the snapping cases to settle. The 1.5 case sits in the
            // eased band and moves only 0.0099 in that time.
            Apps.Run(5);

            Assert.Equal(cameraY, camera.GetPosition().y, 3);
        }
    }
}
