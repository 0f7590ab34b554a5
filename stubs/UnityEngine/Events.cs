// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and persistent calls (from prefab data).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A call set in the inspector: a method on a target object, with an optional argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public object argument;

        internal void Invoke()
        {
            if (target == null) return;
            var go = target as GameObject;
            if (go != null && method == "SetActive") { go.SetActive(Convert.ToBoolean(argument)); return; }
            // A call on an object goes to the first script there with that method.
            Object receiver = go == null ? target : go.GetComponents<MonoBehaviour>().FirstOrDefault(b => Find(b) != null);
            MethodInfo m = receiver == null ? null : Find(receiver);
            if (m == null) { Debug.LogError("Missing method " + method + " on " + target.name); return; }
            try
            {
                Type type = m.GetParameters().Length == 0 ? null : m.GetParameters()[0].ParameterType;
                // The data names an enum argument by its value's name.
                object[] args = type == null ? null : new[] { type.IsEnum ? Enum.Parse(type, argument.ToString()) : Convert.ChangeType(argument, type) };
                m.Invoke(receiver, args);
            }
            catch (TargetInvocationException e) { Player.ReportException(e.InnerException); }
        }

        MethodInfo Find(Object o)
        {
            return o is MonoBehaviour ? Player.FindMethod(o.GetType(), method, argument == null ? 0 : 1)
                : o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        public List<PersistentCall> persistentCalls = new List<PersistentCall>();
        public int GetPersistentEventCount() { return persistentCalls.Count; }
        public string GetPersistentMethodName(int index) { return persistentCalls[index].method; }
        public Object GetPersistentTarget(int index) { return persistentCalls[index].target; }
        public void RemoveAllListeners() { ClearRuntime(); }
        internal abstract void ClearRuntime();
        protected void InvokePersistent() { foreach (PersistentCall c in persistentCalls.ToArray()) c.Invoke(); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> _listeners = new List<UnityAction>();
        List<UnityAction> Listeners { get { return _listeners ?? (_listeners = new List<UnityAction>()); } }
        public void AddListener(UnityAction call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction call) { Listeners.Remove(call); }
        internal override void ClearRuntime() { Listeners.Clear(); }
        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction a in Listeners.ToArray()) a();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        List<UnityAction<T0>> Listeners { get { return _listeners ?? (_listeners = new List<UnityAction<T0>>()); } }
        public void AddListener(UnityAction<T0> call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Listeners.Remove(call); }
        internal override void ClearRuntime() { Listeners.Clear(); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (UnityAction<T0> a in Listeners.ToArray()) a(arg0);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0, T1>> _listeners = new List<UnityAction<T0, T1>>();
        List<UnityAction<T0, T1>> Listeners { get { return _listeners ?? (_listeners = new List<UnityAction<T0, T1>>()); } }
        public void AddListener(UnityAction<T0, T1> call) { Listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { Listeners.Remove(call); }
        internal override void ClearRuntime() { Listeners.Clear(); }
        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent();
            foreach (UnityAction<T0, T1> a in Listeners.ToArray()) a(arg0, arg1);
        }
    }
}
