// Stand-in for the FingerGestures library (third-party Unity plug-in), whose enums the project keeps in
// 002_UgcCore/src/GestureExecutor. Called members only. The recognizers and detectors do their work for real from the
// touches of Input (the mouse counts as finger 0 when there is no touch); every finger passes
// FingerGestures.GlobalTouchFilter first, as in the library. Raycasts for a selection go through Physics, which finds
// nothing here.
using System;
using System.Collections.Generic;
using System.Linq;
using UgcCore.GestureExecutor.Base;
using UgcCore.GestureExecutor.Finger_Event_Detectors;
using UnityEngine;

namespace UgcCore.GestureExecutor
{
    internal class FingerGestures : MonoBehaviour
    {
        public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);
        public static GlobalTouchFilterDelegate GlobalTouchFilter;
        /// <summary>
        /// makePersistent is never read here, while the library's FingerGestures keeps its object
        /// across scene loads when the flag is set.
        /// </summary>
        public bool makePersistent = true;

        public enum SwipeDirection
        {
            Right = 1, Left = 2, Up = 4, Down = 8,
            UpperLeftDiagonal = 16, UpperRightDiagonal = 32, LowerRightDiagonal = 64, LowerLeftDiagonal = 128, None = 0
        }

        void Awake()
        {
            if (GetComponent<Components.FingerClusterManager>() == null) gameObject.AddComponent<Components.FingerClusterManager>();
        }

        public class Finger
        {
            public int Index { get; internal set; }
            public Vector2 Position { get; internal set; }
            public Vector2 StartPosition { get; internal set; }
            public float StarTime { get; internal set; }
            public bool IsDown { get; internal set; }
        }

        /// <summary>The fingers down this frame: the touches of Input, or the mouse as finger 0 when there is none.</summary>
        internal static List<Finger> ReadFingers()
        {
            var list = new List<Finger>();
            if (Input.touchCount > 0)
                foreach (Touch t in Input.touches)
                {
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
                    // A new Finger is made every frame, so StartPosition and StarTime stay at zero
                    // here, while the library's Finger keeps the position and time at which the
                    // press began.
                    list.Add(new Finger { Index = t.fingerId, Position = t.position, IsDown = true });
                }
            else if (Input.GetMouseButton(0))
                list.Add(new Finger { Index = 0, Position = Input.mousePosition, IsDown = true });
            return list.Where(f => GlobalTouchFilter == null || GlobalTouchFilter(f.Index, f.Position)).ToList();
        }
    }

    internal class Gesture
    {
        public Vector2 StartPosition { get; internal set; }
        public Vector2 Position { get; internal set; }
        public GameObject Selection { get; internal set; }
        public GameObject StartSelection { get; internal set; }
        public float StartTime { get; internal set; }
        public float ElapsedTime { get { return Time.time - StartTime; } }
        public List<FingerGestures.Finger> Fingers { get; internal set; } = new List<FingerGestures.Finger>();
    }

    internal class ContinuousGesture : Gesture
    {
        public ContinuousGesturePhase Phase { get; internal set; }
    }
}

namespace UgcCore.GestureExecutor.Components
{
    internal class FingerClusterManager : MonoBehaviour
    {
        public float TimeTolerance = 0.5f;
    }

    internal class ScreenRaycaster : MonoBehaviour
    {
        public Camera[] Cameras;
        public LayerMask IgnoreLayerMask;
        /// <summary>
        /// RayThickness is never read here: every pick is a thin Physics.Raycast, while the library
        /// casts a sphere of that thickness when it is above zero.
        /// </summary>
        public float RayThickness = 0f;

        /// <summary>The object under a screen point, through the cameras' rays and Physics.</summary>
        public GameObject Raycast(Vector2 screenPos)
        {
            foreach (Camera cam in Cameras ?? new Camera[0])
            {
                if (cam == null) continue;
                if (Physics.Raycast(cam.ScreenPointToRay(screenPos), out RaycastHit hit, float.PositiveInfinity, ~IgnoreLayerMask.value)) return hit.collider.gameObject;
            }
            return null;
        }
    }
}

namespace UgcCore.GestureExecutor.Base
{
    internal abstract class GestureRecognizer : MonoBehaviour
    {
        public enum SelectionType { Default = 0, StartSelection, CurrentSelection, None }
        public int RequiredFingerCount = 1;
        public bool IsExclusive = false;
        public float MoveTolerance = 0.5f;
        public int MaxSimultaneousGestures = 1;
        public Components.ScreenRaycaster Raycaster;
        /// <summary>
        /// SendMessageToSelection is never read, and Raise below only fires the event, while the
        /// library's recognizers also send their gesture message to the selected object.
        /// </summary>
        public SelectionType SendMessageToSelection = SelectionType.Default;

        protected GameObject PickSelection(Vector2 position) { return Raycaster != null ? Raycaster.Raycast(position) : null; }

        /// <summary>The tolerance is in centimetres of screen, as the library measures it.</summary>
        protected static float ToPixels(float centimeters) { return centimeters * Screen.dpi / 2.54f; }
    }

    internal abstract class GestureRecognizerTS<T> : GestureRecognizer where T : Gesture, new()
    {
        public event Action<T> OnGesture;
        protected void Raise(T gesture) { OnGesture?.Invoke(gesture); }
    }
}

namespace UgcCore.GestureExecutor.Gesture_Recognizers
{
    /// <summary>
    /// Taps is always 1 here, while the library's tap recognizer can count several taps in a row.
    /// </summary>
    internal class TapGesture : Gesture { public int Taps { get; internal set; } = 1; }
    internal class DragGesture : ContinuousGesture
    {
        public Vector2 DeltaMove { get; internal set; }
        public Vector2 TotalMove { get { return Position - StartPosition; } }
    }
    internal class LongPressGesture : Gesture { }
    internal class SwipeGesture : Gesture
    {
        public FingerGestures.SwipeDirection Direction { get; internal set; }
        public Vector2 Move { get { return Position - StartPosition; } }
    }
    internal class PinchGesture : ContinuousGesture
    {
        public float Delta { get; internal set; }
        public float Gap { get; internal set; }
    }

    /// <summary>Tracks the required number of fingers from press to release.</summary>
    internal abstract class TrackingRecognizer<T> : GestureRecognizerTS<T> where T : Gesture, new()
    {
        protected T Current;
        protected bool Failed;
        int m_LastCount;

        protected static Vector2 Centre(List<FingerGestures.Finger> fingers)
        {
            Vector2 c = Vector2.zero;
            foreach (FingerGestures.Finger f in fingers) c += f.Position;
            return fingers.Count > 0 ? c / fingers.Count : c;
        }

        void Update()
        {
            List<FingerGestures.Finger> fingers = FingerGestures.ReadFingers();
            int count = fingers.Count;
            if (count == RequiredFingerCount && m_LastCount != RequiredFingerCount)
            {
                Vector2 p = Centre(fingers);
                Current = new T { StartPosition = p, Position = p, StartTime = Time.time, Fingers = fingers, Selection = PickSelection(p) };
                Current.StartSelection = Current.Selection;
                Failed = false;
                OnBegin(Current);
            }
            else if (Current != null && count == RequiredFingerCount)
            {
                Current.Position = Centre(fingers);
                Current.Fingers = fingers;
                if (!Failed) OnMove(Current);
            }
            else if (Current != null && count < RequiredFingerCount)
            {
                if (!Failed) OnRelease(Current);
                Current = null;
            }
            m_LastCount = count;
        }

        protected bool MovedTooFar(Gesture g) { return MoveTolerance >= 0f && (g.Position - g.StartPosition).magnitude > ToPixels(MoveTolerance); }
        protected virtual void OnBegin(T g) { }
        protected virtual void OnMove(T g) { }
        protected virtual void OnRelease(T g) { }
    }

    internal class TapRecognizer : TrackingRecognizer<TapGesture>
    {
        public float MaxDuration = 0f;
        protected override void OnMove(TapGesture g) { if (MovedTooFar(g)) Failed = true; }
        protected override void OnRelease(TapGesture g)
        {
            if (MovedTooFar(g) || (MaxDuration > 0f && g.ElapsedTime > MaxDuration)) return;
            g.Selection = PickSelection(g.Position);
            Raise(g);
        }
    }

    internal class LongPressRecognizer : TrackingRecognizer<LongPressGesture>
    {
        public float Duration = 1f;
        protected override void OnMove(LongPressGesture g)
        {
            if (MovedTooFar(g)) { Failed = true; return; }
            if (g.ElapsedTime >= Duration) { Failed = true; Raise(g); }
        }
    }

    internal class DragRecognizer : TrackingRecognizer<DragGesture>
    {
        bool m_Started;
        protected override void OnBegin(DragGesture g) { m_Started = false; }
        protected override void OnMove(DragGesture g)
        {
            Vector2 last = g.DeltaMove;
            if (!m_Started)
            {
                if ((g.Position - g.StartPosition).magnitude <= ToPixels(MoveTolerance) && MoveTolerance > 0f) return;
                if (g.Position == g.StartPosition) return;
                m_Started = true;
                g.Phase = ContinuousGesturePhase.Started;
                g.DeltaMove = g.Position - g.StartPosition;
                Raise(g);
                m_LastPosition = g.Position;
                return;
            }
            g.Phase = ContinuousGesturePhase.Updated;
            g.DeltaMove = g.Position - m_LastPosition;
            m_LastPosition = g.Position;
            Raise(g);
        }
        Vector2 m_LastPosition;
        protected override void OnRelease(DragGesture g)
        {
            if (!m_Started) return;
            g.Phase = ContinuousGesturePhase.Ended;
            g.DeltaMove = Vector2.zero;
            Raise(g);
        }
    }
}

namespace UgcCore.GestureExecutor.Finger_Event_Detectors
{
    internal class FingerEvent
    {
        public FingerGestures.Finger Finger { get; internal set; }
        public Vector2 Position { get; internal set; }
        public GameObject Selection { get; internal set; }
    }
    internal class FingerDownEvent : FingerEvent { }
    internal class FingerUpEvent : FingerEvent { public float TimeHeldDown { get; internal set; } }
    internal class FingerHoverEvent : FingerEvent { public FingerHoverPhase Phase { get; internal set; } }

    /// <summary>Compares the fingers of this frame with the last one's.</summary>
    internal abstract class FingerDetector : MonoBehaviour
    {
        public Components.ScreenRaycaster Raycaster;
        Dictionary<int, FingerGestures.Finger> m_Last = new Dictionary<int, FingerGestures.Finger>();
        protected GameObject Pick(Vector2 p) { return Raycaster != null ? Raycaster.Raycast(p) : null; }
        void Update()
        {
            var now = FingerGestures.ReadFingers().ToDictionary(f => f.Index);
            foreach (var f in now.Values) if (!m_Last.ContainsKey(f.Index)) Down(f); else Held(f);
            foreach (var f in m_Last.Values) if (!now.ContainsKey(f.Index)) Up(f);
            m_Last = now;
        }
        protected virtual void Down(FingerGestures.Finger f) { }
        protected virtual void Held(FingerGestures.Finger f) { }
        protected virtual void Up(FingerGestures.Finger f) { }
    }

    internal class FingerDownDetector : FingerDetector
    {
        public event Action<FingerDownEvent> OnFingerDown;
        protected override void Down(FingerGestures.Finger f) { OnFingerDown?.Invoke(new FingerDownEvent { Finger = f, Position = f.Position, Selection = Pick(f.Position) }); }
    }
    internal class FingerUpDetector : FingerDetector
    {
        public event Action<FingerUpEvent> OnFingerUp;
        protected override void Up(FingerGestures.Finger f) { OnFingerUp?.Invoke(new FingerUpEvent { Finger = f, Position = f.Position, Selection = Pick(f.Position) }); }
    }
    internal class FingerHoverDetector : FingerDetector
    {
        public event Action<FingerHoverEvent> OnFingerHover;
        readonly Dictionary<int, GameObject> m_Hovered = new Dictionary<int, GameObject>();
        protected override void Down(FingerGestures.Finger f) { Held(f); }
        protected override void Held(FingerGestures.Finger f)
        {
            GameObject sel = Pick(f.Position);
            m_Hovered.TryGetValue(f.Index, out GameObject last);
            if (sel == last) return;
            if (last != null) OnFingerHover?.Invoke(new FingerHoverEvent { Finger = f, Position = f.Position, Selection = last, Phase = FingerHoverPhase.Exit });
            m_Hovered[f.Index] = sel;
            if (sel != null) OnFingerHover?.Invoke(new FingerHoverEvent { Finger = f, Position = f.Position, Selection = sel, Phase = FingerHoverPhase.Enter });
        }
        protected override void Up(FingerGestures.Finger f)
        {
            if (m_Hovered.TryGetValue(f.Index, out GameObject last) && last != null)
                OnFingerHover?.Invoke(new FingerHoverEvent { Finger = f, Position = f.Position, Selection = last, Phase = FingerHoverPhase.Exit });
            m_Hovered.Remove(f.Index);
        }
    }
}
