// Stand-in for the GoKit tween library (prime31, third-party Unity plug-in, global namespace): Go.to and
// Go.killAllTweensWithTarget, the GoTweenConfig chain (position, localPosition, scale, colorProp, floatProp,
// addTweenProperty, setEaseType, setDelay, setIterations, setUpdateType, onUpdate, onComplete), PositionPathTweenProperty
// on a GoSpline, and the enums. Called members only. Tweens run for real on the frame loop: a hidden "[GoKit]" object
// advances each tween in its Update, LateUpdate or FixedUpdate (as setUpdateType asks; TimeScaleIndependentUpdate uses
// unscaled time). After its delay a tween reads each property's start value, then moves it to the end over the
// duration with the ease; iterations repeat it (PingPong runs every second one backwards; -1 repeats for ever); onUpdate
// is called after each step and onComplete after the last iteration. colorProp/floatProp set a property or field of
// that name on the target by reflection. A tween whose target is a destroyed Unity object is dropped silently.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public enum GoEaseType
{
    Linear, SineIn, SineOut, SineInOut, QuadIn, QuadOut, QuadInOut, CubicIn, CubicOut, CubicInOut, QuartIn, QuartOut,
    QuartInOut, QuintIn, QuintOut, QuintInOut, ExpoIn, ExpoOut, ExpoInOut, CircIn, CircOut, CircInOut, ElasticIn,
    ElasticOut, ElasticInOut, Punch, BackIn, BackOut, BackInOut, BounceIn, BounceOut, BounceInOut
}
public enum GoLoopType { RestartFromBeginning, PingPong }
public enum GoUpdateType { Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate }
public enum GoLookAtType { None, NextPathNode, TargetTransform }

public abstract class AbstractGoTween
{
    internal enum State { Running, Complete, Destroyed }
    internal object target;
    internal float duration, delay, elapsed; // elapsed: seconds run, the delay not counted
    internal int iterations = 1, completedIterations;
    internal GoLoopType loopType;
    internal GoUpdateType updateType;
    internal GoEaseType easeType;
    internal State state = State.Running;
    internal Action<AbstractGoTween> m_OnUpdate, m_OnComplete;
    internal abstract void Step(float dt);
}

public class GoTween : AbstractGoTween
{
    readonly List<Action<float>> m_Appliers = new List<Action<float>>();
    readonly List<AbstractTweenProperty> m_Properties;
    float m_DelayLeft;
    bool m_Started;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target; this.duration = duration;
        delay = m_DelayLeft = config.delay; iterations = config.iterations; loopType = config.loopType;
        updateType = config.updateType; easeType = config.easeType;
        m_OnUpdate = config.m_OnUpdate; m_OnComplete = config.m_OnComplete;
        m_Properties = config.tweenProperties.ToList();
    }

    internal override void Step(float dt)
    {
        if (state != State.Running) return;
        if (m_DelayLeft > 0f)
        {
            m_DelayLeft -= dt;
            if (m_DelayLeft > 0f) return;
            dt = -m_DelayLeft;
        }
        if (!m_Started)
        {
            m_Started = true;
            foreach (AbstractTweenProperty p in m_Properties) m_Appliers.Add(p.Bind(target));
        }
        elapsed += dt;
        bool done = iterations >= 0 && (duration <= 0f || elapsed >= duration * iterations);
        float local;
        if (done) { completedIterations = Math.Max(iterations, 1) - 1; local = 1f; }
        else if (duration <= 0f) local = 1f;
        else { completedIterations = (int)(elapsed / duration); local = (elapsed - completedIterations * duration) / duration; }
        bool reversed = loopType == GoLoopType.PingPong && completedIterations % 2 == 1;
        float t = GoEase.Evaluate(easeType, reversed ? 1f - local : local);
        foreach (Action<float> apply in m_Appliers) apply(t);
        if (done) { completedIterations = Math.Max(iterations, 1); state = State.Complete; }
        Call(m_OnUpdate);
        if (done) Call(m_OnComplete);
    }

    void Call(Action<AbstractGoTween> a)
    {
        if (a == null) return;
        // Exceptions thrown by onUpdate or onComplete are caught and logged here, so the throwing
        // tween is still marked complete and removed, and the other tweens in the same tick still
        // step. GoKit itself calls these callbacks directly, without catching.
        try { a(this); } catch (Exception e) { Debug.LogException(e); }
    }
}

public class GoTweenConfig
{
    internal readonly List<AbstractTweenProperty> tweenProperties = new List<AbstractTweenProperty>();
    internal float delay;
    internal int iterations = 1;
    internal GoLoopType loopType;
    internal GoUpdateType updateType;
    internal GoEaseType easeType;
    internal Action<AbstractGoTween> m_OnUpdate, m_OnComplete;

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false) { return addTweenProperty(new PositionTweenProperty(endValue, isRelative, false)); }
    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) { return addTweenProperty(new PositionTweenProperty(endValue, isRelative, true)); }
    public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) { return addTweenProperty(new ScaleTweenProperty(endValue, isRelative)); }
    public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) { return addTweenProperty(new ColorTweenProperty(propertyName, endValue, isRelative)); }
    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return addTweenProperty(new FloatTweenProperty(propertyName, endValue, isRelative)); }
    public GoTweenConfig addTweenProperty(AbstractTweenProperty tweenProp) { tweenProperties.Add(tweenProp); return this; }
    public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
    public GoTweenConfig setDelay(float seconds) { delay = seconds; return this; }
    public GoTweenConfig setIterations(int iterations, GoLoopType loopType) { this.iterations = iterations; this.loopType = loopType; return this; }
    public GoTweenConfig setUpdateType(GoUpdateType setUpdateType) { updateType = setUpdateType; return this; }
    public GoTweenConfig onUpdate(Action<AbstractGoTween> onUpdate) { m_OnUpdate = onUpdate; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { m_OnComplete = onComplete; return this; }
}

/// <summary>One animated value. Bind reads the start value from the target and returns what sets the value at eased
/// progress t.</summary>
public abstract class AbstractTweenProperty
{
    protected readonly bool m_IsRelative;
    protected AbstractTweenProperty(bool isRelative) { m_IsRelative = isRelative; }
    internal abstract Action<float> Bind(object target);

    /// <summary>
    /// This helper accepts a Component or a GameObject as well as a Transform, and uses its
    /// transform. GoKit's own transform tween properties accept only a Transform target. Any other
    /// target, such as a plain object, throws here when the tween first steps after its delay, not
    /// when Go.to is called.
    /// </summary>
    internal static Transform TransformOf(object target)
    {
        if (target is Transform t) return t;
        if (target is Component c) return c.transform;
        if (target is GameObject g) return g.transform;
        throw new ArgumentException("GoKit: a transform property needs a Transform target, not " + target);
    }
    internal static Color Lerp(Color a, Color b, float t)
    {
        return new Color(Mathf.LerpUnclamped(a.r, b.r, t), Mathf.LerpUnclamped(a.g, b.g, t), Mathf.LerpUnclamped(a.b, b.b, t), Mathf.LerpUnclamped(a.a, b.a, t));
    }
}

internal class PositionTweenProperty : AbstractTweenProperty
{
    readonly Vector3 m_End; readonly bool m_Local;
    public PositionTweenProperty(Vector3 endValue, bool isRelative = false, bool useLocalPosition = false) : base(isRelative) { m_End = endValue; m_Local = useLocalPosition; }
    internal override Action<float> Bind(object target)
    {
        Transform tf = TransformOf(target);
        Vector3 start = m_Local ? tf.localPosition : tf.position, end = m_IsRelative ? start + m_End : m_End;
        return t => { Vector3 v = Vector3.LerpUnclamped(start, end, t); if (m_Local) tf.localPosition = v; else tf.position = v; };
    }
}

internal class ScaleTweenProperty : AbstractTweenProperty
{
    readonly Vector3 m_End;
    public ScaleTweenProperty(Vector3 endValue, bool isRelative = false) : base(isRelative) { m_End = endValue; }
    internal override Action<float> Bind(object target)
    {
        Transform tf = TransformOf(target);
        Vector3 start = tf.localScale, end = m_IsRelative ? start + m_End : m_End;
        return t => tf.localScale = Vector3.LerpUnclamped(start, end, t);
    }
}

/// <summary>A property or field of the target, by name, read and written by reflection.</summary>
internal abstract class NamedTweenProperty<T> : AbstractTweenProperty
{
    protected readonly string m_Name;
    protected NamedTweenProperty(string propertyName, bool isRelative) : base(isRelative) { m_Name = propertyName; }
    protected void Access(object target, out Func<T> get, out Action<T> set)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        PropertyInfo p = target.GetType().GetProperty(m_Name, flags);
        if (p != null && p.PropertyType == typeof(T)) { get = () => (T)p.GetValue(target); set = v => p.SetValue(target, v); return; }
        FieldInfo f = target.GetType().GetField(m_Name, flags);
        if (f != null && f.FieldType == typeof(T)) { get = () => (T)f.GetValue(target); set = v => f.SetValue(target, v); return; }
        throw new ArgumentException("GoKit: " + target.GetType().Name + " has no " + typeof(T).Name + " property named " + m_Name);
    }
}

internal class ColorTweenProperty : NamedTweenProperty<Color>
{
    readonly Color m_End;
    public ColorTweenProperty(string propertyName, Color endValue, bool isRelative = false) : base(propertyName, isRelative) { m_End = endValue; }
    internal override Action<float> Bind(object target)
    {
        Access(target, out Func<Color> get, out Action<Color> set);
        Color start = get(), end = m_IsRelative ? start + m_End : m_End;
        return t => set(Lerp(start, end, t));
    }
}

internal class FloatTweenProperty : NamedTweenProperty<float>
{
    readonly float m_End;
    public FloatTweenProperty(string propertyName, float endValue, bool isRelative = false) : base(propertyName, isRelative) { m_End = endValue; }
    internal override Action<float> Bind(object target)
    {
        Access(target, out Func<float> get, out Action<float> set);
        float start = get(), end = m_IsRelative ? start + m_End : m_End;
        return t => set(Mathf.LerpUnclamped(start, end, t));
    }
}

/// <summary>Moves the target along the path (positions on it, or offsets from the start when relative), turning it
/// toward the next point ahead or toward lookTarget as lookAtType asks.</summary>
public class PositionPathTweenProperty : AbstractTweenProperty
{
    readonly GoSpline m_Path; readonly bool m_Local; readonly GoLookAtType m_LookAt; readonly Transform m_LookTarget;
    public PositionPathTweenProperty(GoSpline path, bool isRelative = false, bool useLocalPosition = false, GoLookAtType lookAtType = GoLookAtType.None, Transform lookTarget = null)
        : base(isRelative) { m_Path = path; m_Local = useLocalPosition; m_LookAt = lookAtType; m_LookTarget = lookTarget; }
    internal override Action<float> Bind(object target)
    {
        Transform tf = TransformOf(target);
        Vector3 offset = m_IsRelative ? (m_Local ? tf.localPosition : tf.position) : Vector3.zero;
        return t =>
        {
            Vector3 v = offset + m_Path.getPointOnPath(t);
            if (m_Local) tf.localPosition = v; else tf.position = v;
            if (m_LookAt == GoLookAtType.TargetTransform && m_LookTarget != null) tf.LookAt(m_LookTarget);
            else if (m_LookAt == GoLookAtType.NextPathNode && t < 1f)
            {
                Vector3 ahead = offset + m_Path.getPointOnPath(Mathf.Min(1f, t + 0.01f));
                if (m_Local && tf.parent != null) ahead = tf.parent.TransformPoint(ahead);
                if (ahead != tf.position) tf.LookAt(ahead);
            }
        };
    }
}

/// <summary>A path through the nodes, walked at even speed: straight segments, or else a Catmull-Rom curve through
/// every node (the end nodes doubled as their own control points).</summary>
public class GoSpline
{
    readonly Vector3[] m_Nodes;
    readonly bool m_Straight;
    readonly List<Vector3> m_Samples = new List<Vector3>();
    readonly List<float> m_Lengths = new List<float>();

    public GoSpline(Vector3[] nodes, bool useStraightLines = false)
    {
        m_Nodes = nodes ?? new Vector3[0];
        m_Straight = useStraightLines;
        // Unless straight lines are asked for, this stub always builds a Catmull-Rom curve,
        // whatever the node count. GoKit's GoSpline uses a quadratic Bezier for three nodes and a
        // cubic Bezier for four, so three- and four-node paths take a different shape here.
        int perSegment = m_Straight ? 1 : 16;
        for (int i = 0; i + 1 < m_Nodes.Length; i++)
            for (int k = i == 0 ? 0 : 1; k <= perSegment; k++)
                m_Samples.Add(Segment(i, (float)k / perSegment));
        if (m_Samples.Count == 0 && m_Nodes.Length > 0) m_Samples.Add(m_Nodes[0]);
        float total = 0f;
        for (int i = 0; i < m_Samples.Count; i++) { if (i > 0) total += Vector3.Distance(m_Samples[i - 1], m_Samples[i]); m_Lengths.Add(total); }
    }

    public float pathLength { get { return m_Lengths.Count == 0 ? 0f : m_Lengths[m_Lengths.Count - 1]; } }

    Vector3 Segment(int i, float t)
    {
        Vector3 p1 = m_Nodes[i], p2 = m_Nodes[i + 1];
        if (m_Straight) return Vector3.LerpUnclamped(p1, p2, t);
        Vector3 p0 = i > 0 ? m_Nodes[i - 1] : p1, p3 = i + 2 < m_Nodes.Length ? m_Nodes[i + 2] : p2;
        float t2 = t * t, t3 = t2 * t;
        return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }

    /// <summary>The point at fraction t (0 to 1) of the path's length.</summary>
    public Vector3 getPointOnPath(float t)
    {
        if (m_Samples.Count == 0) return Vector3.zero;
        float total = pathLength;
        if (m_Samples.Count == 1 || total <= 0f) return m_Samples[0];
        float d = Mathf.Clamp01(t) * total;
        int i = m_Lengths.BinarySearch(d);
        if (i >= 0) return m_Samples[i];
        i = ~i;
        if (i >= m_Samples.Count) return m_Samples[m_Samples.Count - 1];
        float seg = m_Lengths[i] - m_Lengths[i - 1];
        return Vector3.Lerp(m_Samples[i - 1], m_Samples[i], seg <= 0f ? 0f : (d - m_Lengths[i - 1]) / seg);
    }
}

public static class Go
{
    static readonly List<AbstractGoTween> s_Tweens = new List<AbstractGoTween>();
    static GoKitRunner s_Runner;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        var tween = new GoTween(target, duration, config);
        addTween(tween);
        return tween;
    }

    static void addTween(AbstractGoTween tween)
    {
        if (s_Runner == null)
        {
            s_Tweens.Clear(); // the runner is gone with the old scene (PlayerLoop.Reset): so are its tweens
            var go = new GameObject("[GoKit]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            s_Runner = go.AddComponent<GoKitRunner>();
        }
        s_Tweens.Add(tween);
    }

    /// <summary>Stops the tweens of this target where they are, without their onComplete.</summary>
    public static void killAllTweensWithTarget(object target)
    {
        foreach (AbstractGoTween t in s_Tweens.Where(t => Equals(t.target, target)).ToList()) { t.state = AbstractGoTween.State.Destroyed; s_Tweens.Remove(t); }
    }

    internal static void Tick(GoUpdateType type, float dt)
    {
        foreach (AbstractGoTween t in s_Tweens.ToList())
        {
            if (t.updateType != type || t.state != AbstractGoTween.State.Running) continue;
            if (t.target is UnityEngine.Object o && o == null) { t.state = AbstractGoTween.State.Destroyed; continue; }
            t.Step(type == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : dt);
        }
        s_Tweens.RemoveAll(t => t.state != AbstractGoTween.State.Running);
    }
}

sealed class GoKitRunner : MonoBehaviour
{
    void Update()
    {
        Go.Tick(GoUpdateType.Update, Time.deltaTime);
        Go.Tick(GoUpdateType.TimeScaleIndependentUpdate, Time.unscaledDeltaTime);
    }
    void LateUpdate() { Go.Tick(GoUpdateType.LateUpdate, Time.deltaTime); }
    void FixedUpdate() { Go.Tick(GoUpdateType.FixedUpdate, Time.fixedDeltaTime); }
}

static class GoEase
{
    /// <summary>The ease by its name: a family (Sine, Quad, ...) then In, Out or InOut, shaped as DOTween's eases are; Punch rises and dies back to the start.</summary>
    public static float Evaluate(GoEaseType type, float t)
    {
        if (type == GoEaseType.Linear) return t;
        if (type == GoEaseType.Punch) return t <= 0f || t >= 1f ? 0f : Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * Mathf.PI * 2f / 0.3f);
        string name = type.ToString();
        int shape = name.EndsWith("InOut") ? 2 : name.EndsWith("Out") ? 1 : 0;
        string family = name.Substring(0, name.Length - (shape == 2 ? 5 : shape == 1 ? 3 : 2));
        return DG.Tweening.DOTweenEase.Shaped(family, shape, t);
    }
}
