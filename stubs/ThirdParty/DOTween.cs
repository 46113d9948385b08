// Stand-in for the DOTween library (third-party Unity plug-in, namespace DG.Tweening): the shortcut tweens the game
// calls (DOAnchorPos/X/Y, DOScale, DOFade, DOMoveY, DOLocalMoveX/Y, DOLocalRotate, DOKill), the settings chain (SetEase,
// SetLoops, SetTarget, SetAutoKill, SetUpdate, OnComplete), DOTween.Shake/Kill and the DOTweenAnimation component (a tween set up in its serialized fields: see the class). Called members only. Tweens
// run for real on the frame loop: the Update of a hidden
// "[DOTween]" object moves each value from its start (read when the tween starts, after its delay) to its end over the
// duration with Time.deltaTime (Time.unscaledDeltaTime after SetUpdate(true)), with the ease (the named eases, or an
// AnimationCurve), the loops (Restart, Yoyo, Incremental; -1 loops for ever), then calls OnComplete and, with auto-kill
// (the default), drops the tween. Kill stops a tween where it is (with complete, it jumps to the end and calls
// OnComplete first). A tween whose target is a destroyed Unity object is dropped silently.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, position;     // position: seconds since the start, delay counted as negative
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve customEase;
        internal bool autoKill = true, independentUpdate, playing = true, started, completed, killed;
        internal TweenCallback onComplete;

        /// <summary>Reads the start value.</summary>
        internal abstract void Startup();
        /// <summary>Sets the value at eased progress t (0 start, 1 end; past 1 for incremental loops and overshooting eases).</summary>
        internal abstract void Apply(float t);

        internal void Tick(float dt)
        {
            if (killed || !playing || completed) return;
            position += dt;
            if (position < 0f) return;
            if (!started) { started = true; Startup(); }
            bool finished = loops >= 0 && (duration <= 0f || position >= duration * Math.Max(loops, 1));
            if (finished) { GotoEnd(); Finish(); return; }
            if (duration <= 0f) { Apply(1f); return; } // zero length looping for ever
            int loop = (int)(position / duration);
            Goto(loop, (position - loop * duration) / duration);
        }

        void Goto(int loop, float local)
        {
            float t = loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - local : local;
            Apply((loopType == LoopType.Incremental ? loop : 0) + DOTweenEase.Evaluate(ease, customEase, t));
        }
        void GotoEnd() { Goto(Math.Max(loops, 1) - 1, 1f); }

        void Finish()
        {
            completed = true;
            if (autoKill) killed = true;
            if (onComplete != null)
            {
                try { onComplete(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Kill(bool complete)
        {
            if (killed) return;
            if (complete && !completed && loops >= 0)
            {
                if (!started) { started = true; Startup(); }
                GotoEnd();
                killed = true;
                Finish();
            }
            killed = true;
        }

        /// <summary>Back to the start values (read again if the tween never started) and playing from the delay on.</summary>
        internal void Rewind() { if (started) Goto(0, 0f); }
        internal void Restart()
        {
            Rewind();
            position = -delay;
            completed = false;
            playing = true;
        }

        internal bool TargetIsDead()
        {
            return target is UnityEngine.Object o && o == null;
        }
    }

    public class Tweener : Tween
    {
        readonly Action m_Startup;
        readonly Action<float> m_Apply;
        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target; this.duration = duration; m_Startup = startup; m_Apply = apply;
        }
        internal override void Startup() { m_Startup?.Invoke(); }
        internal override void Apply(float t) { m_Apply(t); }
    }

    public static class DOTween
    {
        static readonly List<Tween> s_Tweens = new List<Tween>();
        static DOTweenRunner s_Runner;

        internal static T Add<T>(T tween) where T : Tween
        {
            if (s_Runner == null)
            {
                s_Tweens.Clear(); // the runner is gone with the old scene (PlayerLoop.Reset): so are its tweens
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                s_Runner = go.AddComponent<DOTweenRunner>();
            }
            s_Tweens.Add(tween);
            return tween;
        }

        internal static void Update()
        {
            foreach (Tween t in s_Tweens.ToList())
            {
                if (t.killed) continue;
                if (t.TargetIsDead()) { t.killed = true; continue; }
                t.Tick(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            s_Tweens.RemoveAll(t => t.killed);
        }

        /// <summary>Kills the tweens whose target is targetOrId; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var hit = s_Tweens.Where(t => !t.killed && Equals(t.target, targetOrId)).ToList();
            foreach (Tween t in hit) t.Kill(complete);
            return hit.Count;
        }
        /// <summary>Shakes the value around its start: about vibrato shakes a second, each up to strength away (less and
        /// less with fadeOut), each direction turned from the last by 180 degrees give or take randomness; ends on the
        /// start value.</summary>
        public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength = 3,
            int vibrato = 10, float randomness = 90, bool ignoreZAxis = true, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            int n = Math.Max(2, Mathf.RoundToInt(vibrato * duration));
            var points = new Vector3[n + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i < n; i++)
            {
                angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                float rad = angle * Mathf.Deg2Rad, size = strength * (fadeOut ? 1f - (float)i / n : 1f);
                var dir = new Vector3(Mathf.Cos(rad), Mathf.Sin(rad), ignoreZAxis ? 0f : UnityEngine.Random.Range(-1f, 1f));
                points[i] = dir.normalized * size;
            }
            var tween = new Tweener(null, duration, () => start = getter(), t =>
            {
                float s = Mathf.Clamp01(t) * n;
                int i = Math.Min((int)s, n - 1);
                setter(start + Vector3.LerpUnclamped(points[i], points[i + 1], s - i));
            });
            tween.ease = Ease.Linear;
            return Add(tween);
        }
    }

    sealed class DOTweenRunner : MonoBehaviour
    {
        void Update() { DOTween.Update(); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.customEase = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween { t.ease = Ease.INTERNAL_Custom; t.customEase = animCurve; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
        public static T SetAutoKill<T>(this T t) where T : Tween { t.autoKill = true; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Func<Vector3, Vector3> end)
        {
            Vector3 start = Vector3.zero, stop = Vector3.zero;
            return DOTween.Add(new Tweener(target, duration, () => { start = get(); stop = end(start); },
                t => set(Vector3.LerpUnclamped(start, stop, t))));
        }
        static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float end, bool snapping = false)
        {
            float start = 0f;
            return DOTween.Add(new Tweener(target, duration, () => start = get(),
                t => { float v = Mathf.LerpUnclamped(start, end, t); set(snapping ? Mathf.Round(v) : v); }));
        }
        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v; }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, () => target.anchoredPosition, v => target.anchoredPosition = Snap(v, snapping), s => endValue);
        }
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, duration, () => target.anchoredPosition.x, v => target.anchoredPosition = new Vector2(v, target.anchoredPosition.y), endValue, snapping);
        }
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, duration, () => target.anchoredPosition.y, v => target.anchoredPosition = new Vector2(target.anchoredPosition.x, v), endValue, snapping);
        }
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, s => new Vector3(endValue, endValue, endValue));
        }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, () => target.localScale, v => target.localScale = v, s => endValue);
        }
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return Float(target, duration, () => target.alpha, v => target.alpha = v, endValue);
        }
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, duration, () => target.position.y, v => { Vector3 p = target.position; p.y = v; target.position = p; }, endValue, snapping);
        }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, duration, () => target.localPosition.x, v => { Vector3 p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, snapping);
        }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Float(target, duration, () => target.localPosition.y, v => { Vector3 p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, snapping);
        }
        /// <summary>Turns the local Euler angles to endValue; in Fast mode each axis takes the shorter way round.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Vector(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, s =>
                mode == RotateMode.Fast ? s + new Vector3(Mathf.DeltaAngle(s.x, endValue.x), Mathf.DeltaAngle(s.y, endValue.y), Mathf.DeltaAngle(s.z, endValue.z))
                : mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd ? s + endValue : endValue);
        }

        /// <summary>Kills the tweens whose target is this component (with complete, they jump to their end first).</summary>
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }

    static class DOTweenEase
    {
        static readonly string[] s_Families = { "Sine", "Quad", "Cubic", "Quart", "Quint", "Expo", "Circ", "Elastic", "Back", "Bounce" };

        public static float Evaluate(Ease ease, AnimationCurve curve, float t)
        {
            switch (ease)
            {
                case Ease.INTERNAL_Custom: return curve != null ? curve.Evaluate(t) : t;
                case Ease.Unset: ease = Ease.OutQuad; break;
                case Ease.INTERNAL_Zero: return 1f;
            }
            if (ease < Ease.InSine || ease > Ease.InOutBounce) return t; // Linear, and the Flash eases as linear
            int i = ease - Ease.InSine;
            return Shaped(s_Families[i / 3], i % 3, t);
        }

        /// <summary>shape 0 in, 1 out, 2 in-out; the out and in-out forms mirror the in form.</summary>
        internal static float Shaped(string family, int shape, float t)
        {
            if (shape == 0) return In(family, t);
            if (shape == 1) return 1f - In(family, 1f - t);
            return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
        }

        static float In(string family, float t)
        {
            const float back = 1.70158f;
            switch (family)
            {
                case "Sine": return 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case "Quad": return t * t;
                case "Cubic": return t * t * t;
                case "Quart": return t * t * t * t;
                case "Quint": return t * t * t * t * t;
                case "Expo": return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
                case "Circ": return 1f - Mathf.Sqrt(Mathf.Max(0f, 1f - t * t));
                case "Elastic": return t <= 0f ? 0f : t >= 1f ? 1f : -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((10f * t - 10.75f) * (2f * Mathf.PI / 3f));
                case "Back": return (back + 1f) * t * t * t - back * t * t;
                case "Bounce": return 1f - BounceOut(1f - t);
                default: return t;
            }
        }

        static float BounceOut(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d; return n * t * t + 0.984375f;
        }
    }

    public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade }

    /// <summary>A tween set up on the object (its serialized fields): what it animates (animationType) on which component
    /// (target, else the first fitting one of this object), to endValueV3/endValueFloat/endValueColor, relative or from
    /// that value. Built in Awake, and playing at once when autoPlay is set.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public DOTweenAnimationType animationType = DOTweenAnimationType.None;
        public Component target;
        public float duration = 1f;
        public float delay;
        public Ease easeType = Ease.OutQuad;
        public AnimationCurve easeCurve;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool isRelative, isFrom, autoPlay = true, autoKill = true, isIndependentUpdate;
        public float endValueFloat;
        public Vector3 endValueV3;
        public Color endValueColor = Color.white;

        internal Tween tween;

        void Awake() { CreateTween(); }
        void OnDestroy() { if (tween != null) tween.Kill(false); }

        /// <summary>Builds the tween again from the fields; paused unless autoPlay. The old one is killed, first put back
        /// to its start for every kind but the moves (so a scale, rotation, fade or colour starts where it first did, and a
        /// move from where the object now is).</summary>
        public void CreateTween()
        {
            if (tween != null)
            {
                if (animationType != DOTweenAnimationType.Move && animationType != DOTweenAnimationType.LocalMove) tween.Rewind();
                tween.Kill(false);
            }
            tween = null;
            Component c = target != null ? target : Pick();
            Tweener t = c == null ? null : Build(c);
            if (t == null) return;
            t.delay = delay; t.position = -delay;
            t.SetEase(easeType);
            if (easeType == Ease.INTERNAL_Custom) t.SetEase(easeCurve);
            t.SetLoops(loops, loopType).SetAutoKill(autoKill).SetUpdate(isIndependentUpdate).SetTarget(gameObject);
            t.playing = autoPlay;
            tween = t;
        }

        Component Pick()
        {
            switch (animationType)
            {
                case DOTweenAnimationType.Fade: return (Component)GetComponent<CanvasGroup>() ?? GetComponent<Graphic>();
                case DOTweenAnimationType.Color: return GetComponent<Graphic>();
                case DOTweenAnimationType.None: return null;
                default: return transform;
            }
        }

        Tweener Build(Component c)
        {
            Transform tf = c as Transform ?? c.transform;
            switch (animationType)
            {
                case DOTweenAnimationType.Move:
                    if (tf is RectTransform rt) return Make(() => rt.anchoredPosition3D, v => rt.anchoredPosition3D = v);
                    return Make(() => tf.position, v => tf.position = v);
                case DOTweenAnimationType.LocalMove: return Make(() => tf.localPosition, v => tf.localPosition = v);
                case DOTweenAnimationType.Rotate: return Make(() => tf.eulerAngles, v => tf.eulerAngles = v);
                case DOTweenAnimationType.LocalRotate: return Make(() => tf.localEulerAngles, v => tf.localEulerAngles = v);
                case DOTweenAnimationType.Scale: return Make(() => tf.localScale, v => tf.localScale = v);
                case DOTweenAnimationType.Fade:
                    if (c is CanvasGroup g) return MakeFloat(() => g.alpha, v => g.alpha = v);
                    if (c is Graphic gr) return MakeFloat(() => gr.color.a, v => { Color col = gr.color; col.a = v; gr.color = col; });
                    return null;
                case DOTweenAnimationType.Color:
                    if (!(c is Graphic gc)) return null;
                    Color from = gc.color, to = endValueColor;
                    return DOTween.Add(new Tweener(c, duration, () => { from = gc.color; if (isFrom) { Color e = to; to = from; from = e; gc.color = from; } },
                        t => gc.color = new Color(Mathf.LerpUnclamped(from.r, to.r, t), Mathf.LerpUnclamped(from.g, to.g, t), Mathf.LerpUnclamped(from.b, to.b, t), Mathf.LerpUnclamped(from.a, to.a, t))));
                default: return null;
            }
        }

        Tweener Make(Func<Vector3> get, Action<Vector3> set)
        {
            Vector3 a = Vector3.zero, b = Vector3.zero;
            return DOTween.Add(new Tweener(gameObject, duration, () =>
            {
                a = get(); b = isRelative ? a + endValueV3 : endValueV3;
                if (isFrom) { Vector3 e = a; a = b; b = e; set(a); }
            }, t => set(Vector3.LerpUnclamped(a, b, t))));
        }
        Tweener MakeFloat(Func<float> get, Action<float> set)
        {
            float a = 0f, b = 0f;
            return DOTween.Add(new Tweener(gameObject, duration, () =>
            {
                a = get(); b = isRelative ? a + endValueFloat : endValueFloat;
                if (isFrom) { float e = a; a = b; b = e; set(a); }
            }, t => set(Mathf.LerpUnclamped(a, b, t))));
        }

        public void DOPlay() { if (tween != null && !tween.killed) tween.playing = true; }
        /// <summary>Plays again from the start values (also after the tween was killed on completion); fromHere builds
        /// it again from the current values.</summary>
        public void DORestart() { DORestart(false); }
        public void DORestart(bool fromHere)
        {
            if (fromHere || tween == null || (tween.killed && !tween.started))
            {
                if (fromHere && tween != null) tween.Kill(false);
                tween = null;
                CreateTween();
            }
            if (tween == null) return;
            if (tween.killed) { tween.killed = false; DOTween.Add(tween); }
            tween.Restart();
        }
    }
}
