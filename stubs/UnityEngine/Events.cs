// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and persistent calls (from prefab data).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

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
        internal override void ClearRuntime() { Listeners.Clear(); }
        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction a in Listeners.ToArray()) a();
        }
    }
}
