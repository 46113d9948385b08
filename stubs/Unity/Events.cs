// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction, with listeners called for real, and
// the calls that a view sets (Unity's persistent calls: a component's method, with one argument or none) called first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public abstract class UnityEventBase
    {
        protected readonly List<Delegate> m_Listeners = new List<Delegate>();
        internal List<(Object target, System.Reflection.MethodInfo method, object arg)> m_Persistent = new List<(Object, System.Reflection.MethodInfo, object)>();
        public void RemoveAllListeners() { m_Listeners.Clear(); }
        public int GetPersistentEventCount() { return m_Persistent.Count; }
        internal int ListenerCount { get { return m_Listeners.Count; } }
        protected void InvokeAll(Action<Delegate> call, object dynamicArg = null)
        {
            // A call the view sets with no argument of its own takes the event's (Unity's dynamic call).
            foreach (var (target, method, arg) in m_Persistent.ToList())
                if (target) method.Invoke(target, method.GetParameters().Length == 0 ? new object[0] : new[] { arg ?? dynamicArg });
            foreach (Delegate d in m_Listeners.ToList()) call(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_Listeners.Remove(call); }
        public void Invoke() { InvokeAll(d => ((UnityAction)d)()); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_Listeners.Remove(call); }
        public void Invoke(T0 arg0) { InvokeAll(d => ((UnityAction<T0>)d)(arg0), arg0); }
    }
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { m_Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_Listeners.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { InvokeAll(d => ((UnityAction<T0, T1>)d)(arg0, arg1)); }
    }
}
