/*
 * Drives the game's gesture and keyboard code inside the test process rather than through the
 * host. Apps starts the application and steps frames, Input is set before each frame, and a
 * recording handler turns every callback into a short string that the assertions compare. Touches
 * go through Finger, which sets one touch and runs frames, while key presses go through a PC
 * keyboard executor bound to its own GameObject. Each test calls Apps.Reset before building its
 * application or executor.
 */
using System.Collections.Generic;
using System.Linq;
using UgcCore.Define;
using UgcCore.GameApplicationCore;
using UgcCore.Interfaces;
using UgcCore.IOInput.KeyBoardExecutor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so these tests share the player's
    /// global input and application state one at a time.
    /// </summary>
    [Collection("Player")]
    public class InputTests
    {
        /// <summary>
        /// Implements both handler interfaces so that gesture and key callbacks land in one list in
        /// the order they arrive.
        /// </summary>
        class Recorder : IGestureHandler, IkeyboardHandler
        {
            /// <summary>
            /// Public so that a test can inspect the calls without clearing them, which Take would
            /// do.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            /// <summary>
            /// Formats a point as " x,y", so a down at (100, 100) is recorded as "down 100,100".
            /// </summary>
            static string P(Vector2 p) => " " + p.x + "," + p.y;
            public void OnDown(Vector2 p, int f, GameObject s) => Calls.Add("down" + P(p));
            public void OnUp(Vector2 p, int f, GameObject s) => Calls.Add("up" + P(p));
            public void OnTap(Vector2 p, GameObject s) => Calls.Add("tap" + P(p));
            /// <summary>
            /// Drops the first 12 characters of the phase name, leaving only its tail ("Start",
            /// "Process", "End" in the assertions), and records only the last vector argument.
            /// </summary>
            public void OnDrag(GesturePhase ph, int f, GameObject s, Vector2 a, Vector2 b, Vector2 d) => Calls.Add("drag " + ph.ToString().Substring(12) + P(d));
            public void OnTwoFingers(GesturePhase ph, Vector2 a, Vector2 b, Vector2 d) => Calls.Add("two");
            public void OnSwipe(Vector2 a, SwipeDirection d) => Calls.Add("swipe");
            public void OnPinch(GesturePhase ph, PinchDirection d) => Calls.Add("pinch");
            public void OnHover(HoverPhase ph, GameObject s, Vector2 p) => Calls.Add("hover");
            public void OnLongPress(Vector2 p, GameObject s, float t) => Calls.Add("long" + P(p));
            public void OnWheelScroll(float d) => Calls.Add("wheel");
            public void OnKeyDown(KeyboardInfo k) => Calls.Add("down " + k.DownKey + (k.IsShiftDown ? "+shift" : ""));
            public void OnKeyUp(KeyboardInfo k) => Calls.Add("up " + k.UpKey);
            public void OnKeyHeld(KeyboardInfo k) => Calls.Add("held");

            /// <summary>The calls since the last Take, sorted (recognizers run in no set order).</summary>
            public string[] Take() { string[] calls = Calls.OrderBy(c => c).ToArray(); Calls.Clear(); return calls; }
        }

        /// <summary>One frame with finger 0 at (x, y); a null phase lifts it.</summary>
        static void Finger(TouchPhase? phase, float x = 0, float y = 0, int frames = 1)
        {
            // A null phase sets an empty touch array, so on that frame no finger is down and the
            // recognizers see the lift.
            Input.SetTouches(phase == null ? new Touch[0] : new[] { new Touch { phase = phase.Value, position = new Vector2(x, y) } });
            // The same touch is held for every frame run here, so frames greater than 1 keep the
            // finger in that phase and place.
            Apps.Run(frames);
        }

        [Fact]
        public void TouchesReachTheHandlerAsTapDragAndLongPressOffTheUi()
        {
            // Resets before starting, then gestures must be switched on explicitly or nothing
            // reaches the recorder.
            Apps.Reset();
            var recorder = new Recorder();
            var app = Apps.Start(null, new GameApplicationInfo { GestureHandler = recorder });
            app.SetGestureEnabled(true);

            Finger(TouchPhase.Began, 100, 100);
            Finger(TouchPhase.Moved, 130, 100);
            Finger(TouchPhase.Moved, 160, 100);
            Finger(null);
            // Take sorts, so the order here is alphabetical. The drag vector is 30 after the move
            // to 130 and 60 after the move to 160, which means it is measured from the down point
            // at 100.
            Assert.Equal(new[] { "down 100,100", "drag End 60,0", "drag Process 60,0", "drag Start 30,0", "up 160,100" }, recorder.Take());

            // A long press takes 0.1 s (6 frames) without moving and is reported once.
            Finger(TouchPhase.Stationary, 50, 60, 10);
            // The finger stays still for 10 frames, which is past the 6 needed, yet only one long
            // press is recorded, followed by a tap on the lift.
            Finger(null);
            Assert.Equal(new[] { "down 50,60", "long 50,60", "tap 50,60", "up 50,60" }, recorder.Take());


            // A touch begun on the UI (an image at the centre) stays muted until one begins elsewhere. The stand-in's
            // IsPointerOverGameObject(fingerId) reads the mouse, so the mouse follows the touch.
            var blocker = new GameObject("Blocker").AddComponent<RectTransform>();
            // A new RectTransform under the UI canvas with an Image added, which makes the point
            // (960, 540) count as UI for the touches below.
            blocker.SetParent(app.AppUiCanvas.GetCanvas().transform, false);
            blocker.gameObject.AddComponent<Image>();
            Input.mousePosition = new Vector3(960, 540);
            Finger(TouchPhase.Began, 960, 540);
            // Even after moving off the UI for 2 frames, this touch stays muted because it began
            // on the UI.
            Finger(TouchPhase.Moved, 100, 100, 2);
            Finger(null);
            Assert.Empty(recorder.Take());
            // The mouse is moved off the image first, since the UI check follows the mouse rather
            // than the touch.
            Input.mousePosition = new Vector3(100, 100);
            Finger(TouchPhase.Began, 100, 100);
            Finger(null);
            Assert.Equal(new[] { "down 100,100", "tap 100,100", "up 100,100" }, recorder.Take());

            // A finger sliding onto the UI is filtered out there: it ends where it left and drags nothing.
            Finger(TouchPhase.Began, 100, 100);
            Finger(TouchPhase.Moved, 960, 540, 2);
            Finger(null);
            // Checked on Calls before Take, because Take clears the list.
            Assert.Contains("up 100,100", recorder.Calls);
            Assert.DoesNotContain(recorder.Take(), c => c.StartsWith("drag"));

            // With gestures turned off, a full touch produces no calls at all.
            app.SetGestureEnabled(false);
            Finger(TouchPhase.Began, 100, 100);
            Finger(null);
            Assert.Empty(recorder.Take());
        }

        [Fact]
        public void KeysReachTheHandlerOncePerPressWithTheirModifiers()
        {
            Apps.Reset();
            var recorder = new Recorder();
            // The application of this (Android) build has no keyboard executor; the game's PC one is used alone.
            var executor = new PCKeyBoardExecutor();
            // The executor is bound to a GameObject and given the handler before Start is called.
            executor.BindTo(new GameObject("Keys"));
            executor.UpdateKeyboardHandler(recorder);
            executor.Start();

            Input.Press(KeyCode.LeftShift); Apps.Run();
            Input.Press(KeyCode.A); Apps.Run(2);
            Input.Release(KeyCode.A); Apps.Run();
            Input.Release(KeyCode.LeftShift); Apps.Run();
            Input.Press(KeyCode.A); Apps.Run();
            // Stopping before the release means no "up A" is recorded for the last press.
            executor.Stop();
            Input.Release(KeyCode.A); Apps.Run();

            // Calls is compared unsorted, so order matters here. A "held" comes before each
            // "down", A held for 2 frames gives one down, and shift is flagged even on the
            // LeftShift press itself.
            Assert.Equal(new[] { "held", "down LeftShift+shift", "held", "down A+shift", "up A", "up LeftShift", "held", "down A" }, recorder.Calls);
        }
    }
}
