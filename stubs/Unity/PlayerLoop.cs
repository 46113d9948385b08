// Stand-in for the Unity engine (UnityEngine): the player's frame loop (Start, FixedUpdate, Update, coroutines, Invoke,
// LateUpdate, end of frame, deferred Destroy), the yield instructions, Time and the scene list. The host
// (stubs/UnityPlayer) and the tests call PlayerLoop.Frame() once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Stands in for Unity's frame loop, and Frame() runs one whole frame in a fixed order. Posted
    /// actions run first, then AudioSource ticks and pending Start calls, then up to five fixed
    /// steps (FixedUpdate, Physics.Step, WaitForFixedUpdate coroutines). Then come Update, due
    /// Invoke timers, ordinary coroutines, LateUpdate, one OnGUI per input event, OnRenderObject
    /// and end-of-frame coroutines, and finally the Destroy calls that were put off. Coroutines sit
    /// in a shared list with a phase and an optional wait predicate that ResumeCoroutines checks,
    /// and nested enumerators go on a per-coroutine stack. Time advances by the fixed FrameStep,
    /// not by the wall clock.
    /// </summary>
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_Until;
        public WaitForSecondsRealtime(float time) { m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_Until; } }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        /// <summary>
        /// Progress here is only 0 or 1, unlike Unity, where it rises while the operation loads.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal bool m_Done;
        internal Func<bool> m_Wait;
        internal int m_Phase; // 0 update, 1 end of frame, 2 fixed update
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; } = 1f / 60f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float timeScale { get; set; } = 1f;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float realtimeSinceStartup { get; internal set; }
        /// <summary>
        /// Counts from startup in this stub (it equals time), unlike Unity, where it restarts when
        /// a scene loads.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }
        /// <summary>
        /// Gives the raw deltaTime in this stub, unlike Unity, which returns a smoothed value.
        /// </summary>
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static int frameCount { get; internal set; }
        public static bool inFixedTimeStep { get; internal set; }
    }

    /// <summary>The frame loop. Frame() advances time by one frame step and runs what Unity runs in one frame.</summary>
    public static class PlayerLoop
    {
        class InvokeEntry { public MonoBehaviour target; public string method; public float time; public float repeat; public Action action; }

        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<Object> s_PendingDestroy = new List<Object>();
        static readonly Queue<Action> s_MainThread = new Queue<Action>();
        static float s_FixedAccumulator;

        /// <summary>The length of one simulated frame, in seconds.</summary>
        public static float FrameStep { get; set; } = 1f / 60f;

        /// <summary>Runs an action on the frame loop's thread at the start of the next frame (for work finished on other threads).</summary>
        public static void Post(Action action) { lock (s_MainThread) s_MainThread.Enqueue(action); }

        internal static void Register(MonoBehaviour mb)
        {
            if (!s_Behaviours.Contains(mb)) s_Behaviours.Add(mb);
        }
        internal static void Activate(GameObject go, bool active)
        {
            go.SetActiveSilently(false);
            go.SetActive(active);
        }
        internal static void DestroyAtEndOfFrame(Object obj)
        {
            if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }
        internal static void Schedule(float delay, Action action)
        {
            s_Invokes.Add(new InvokeEntry { time = Time.time + delay, repeat = -1f, action = action });
        }

        /// <summary>Clears every object, behaviour, coroutine and timer: a fresh player.</summary>
        public static void Reset()
        {
            foreach (GameObject root in GameObject.Roots().ToList()) Object.DestroyImmediate(root);
            GameObject.ResetAll();
            s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_PendingDestroy.Clear();
            lock (s_MainThread) s_MainThread.Clear();
            Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Time.fixedTime = 0f;
            Time.frameCount = 0; Time.timeScale = 1f; s_FixedAccumulator = 0f;
            Input.ResetState();
        }

        static bool Alive(MonoBehaviour mb) { return mb != null && mb.isActiveAndEnabled; }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            Time.unscaledDeltaTime = FrameStep;
            Time.deltaTime = Mathf.Min(FrameStep, Time.maximumDeltaTime) * Time.timeScale;
            // Real time also moves by the fixed FrameStep, unlike Unity, where
            // realtimeSinceStartup follows the wall clock, so WaitForSecondsRealtime counts
            // simulated frames here.
            Time.realtimeSinceStartup += FrameStep;
            Time.unscaledTime += FrameStep;
            Time.time += Time.deltaTime;
            Time.frameCount++;

            while (true)
            {
                Action a;
                lock (s_MainThread) { if (s_MainThread.Count == 0) break; a = s_MainThread.Dequeue(); }
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }

            s_Behaviours.RemoveAll(b => b == null);
            AudioSource.TickAll(Time.deltaTime);
            RunStarts();

            if (Time.timeScale > 0f)
            {
                s_FixedAccumulator += Time.deltaTime;
                int steps = 0;
                while (s_FixedAccumulator >= Time.fixedDeltaTime && steps++ < 5)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    Time.fixedTime += Time.fixedDeltaTime;
                    Time.inFixedTimeStep = true;
                    float dt = Time.deltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    Send("FixedUpdate");
                    Physics.Step();
                    ResumeCoroutines(2);
                    Time.deltaTime = dt;
                    Time.inFixedTimeStep = false;
                }
            }

            Input.BeginFrameEvents();
            EventSystems.EventSystem.TickAll();
            Send("Update");
            RunInvokes();
            ResumeCoroutines(0);
            Send("LateUpdate");
            foreach (Event e in Input.FrameEvents())
            {
                Event.current = e;
                Send("OnGUI");
            }
            Event.current = null;
            Send("OnRenderObject");
            ResumeCoroutines(1);
            Input.EndFrame();

            foreach (Object o in s_PendingDestroy.ToList()) Object.DestroyImmediate(o);
            s_PendingDestroy.Clear();
        }

        /// <summary>What the player does as the application quits: OnApplicationQuit to every active behaviour.</summary>
        public static void ApplicationQuit() { Send("OnApplicationQuit"); }

        /// <summary>Runs frames until the predicate holds or the count runs out; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> predicate, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (predicate()) return true;
                Frame();
            }
            return predicate();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
                if (!mb.started && Alive(mb)) mb.RunStart();
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
            {
                if (mb.started && !mb.HasMessage(message)) continue;
                if (!Alive(mb)) continue;
                if (!mb.started) mb.RunStart();
                if (!Alive(mb)) continue;
                if (mb.HasMessage(message))
                {
                    try { mb.CallMessage(message); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_Owner = owner, m_Routine = routine };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                if (c.m_Owner != null && c.m_Owner.m_Destroyed) { Finish(c); return; }
                IEnumerator top = c.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (!more)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                c.m_Phase = 0; c.m_Wait = null;
                switch (y)
                {
                    case null: return;
                    case WaitForSeconds w: { float until = Time.time + w.m_Seconds; c.m_Wait = () => Time.time >= until; return; }
                    case WaitForEndOfFrame _: c.m_Phase = 1; return;
                    case WaitForFixedUpdate _: c.m_Phase = 2; return;
                    case Coroutine other: c.m_Wait = () => other.m_Done; return;
                    case AsyncOperation op: c.m_Wait = () => op.isDone; return;
                    case CustomYieldInstruction cy: c.m_Wait = () => !cy.keepWaiting; return;
                    case IEnumerator nested: c.m_Stack.Push(nested); continue;
                    default: return;
                }
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        static void ResumeCoroutines(int phase)
        {
            foreach (Coroutine c in s_Coroutines.ToList())
            {
                if (c.m_Done || c.m_Phase != phase) continue;
                if (c.m_Owner != null && (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy)) { Finish(c); continue; }
                if (c.m_Wait != null && !c.m_Wait()) continue;
                Step(c);
            }
        }

        internal static void StopCoroutine(Coroutine c) { Finish(c); }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Coroutines.Where(x => x.m_Owner == (object)owner && x.m_Routine == routine).ToList()) Finish(c);
        }
        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in s_Coroutines.Where(x => x.m_Owner == (object)owner && x.m_MethodName == methodName).ToList()) Finish(c);
        }
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Coroutines.Where(x => ReferenceEquals(x.m_Owner, owner)).ToList()) Finish(c);
        }

        // Invoke
        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + time, repeat = repeat });
        }
        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            s_Invokes.RemoveAll(e => ReferenceEquals(e.target, target) && (method == null || e.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_Invokes.Any(e => ReferenceEquals(e.target, target) && (method == null || e.method == method));
        }
        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.OrderBy(x => x.time).ToList())
            {
                if (e.time > Time.time || !s_Invokes.Contains(e)) continue;
                if (e.repeat > 0f) e.time += e.repeat; else s_Invokes.Remove(e);
                try
                {
                    if (e.action != null) e.action();
                    else if (e.target != null && e.target.isActiveAndEnabled) e.target.CallMessage(e.method);
                    else if (e.target == null) s_Invokes.Remove(e);
                }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        /// <summary>
        /// The name, build index and loaded flag are fixed values here, unlike Unity, where they
        /// describe the scene that is actually loaded.
        /// </summary>
        public string name { get { return "Main"; } }
        public int buildIndex { get { return 0; } }
        public bool isLoaded { get { return true; } }
        public GameObject[] GetRootGameObjects() { return GameObject.Roots().ToArray(); }
    }
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(); }
    }
}
