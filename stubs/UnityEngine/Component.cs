// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the per-object API, enabling,
// Invoke by name and coroutines (run by Player's frame loop).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        [ThreadStatic] internal static bool constructing;

        /// <summary>Makes a component as the engine does: an exception in its constructor (or a field
        /// initializer) is reported, and the component is kept with its engine part made.</summary>
        internal static Component Construct(Type type)
        {
            var c = (Component)FormatterServices.GetUninitializedObject(type);
            bool outer = constructing;
            constructing = true;
            try { Constructor(type).Invoke(c, null); }
            catch (TargetInvocationException e)
            {
                Player.ReportException(e.InnerException);
                Type engine = type;
                while (engine.Assembly != typeof(Component).Assembly) engine = engine.BaseType;
                Constructor(engine).Invoke(c, null);
            }
            finally { constructing = outer; }
            return c;
        }
        static ConstructorInfo Constructor(Type type) { return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null); }

        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
        public override string name { get { return _gameObject == null ? base.name : _gameObject.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        /// <summary>
        /// This has a getter only. Unity's Component.tag can also be set, which sets the tag of the
        /// GameObject.
        /// </summary>
        public string tag { get { return _gameObject.tag; } }
        public bool CompareTag(string t) { return _gameObject.CompareTag(t); }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Player.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started, enableSent;
        [NonSerialized] internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        [NonSerialized] internal readonly List<Player.PendingInvoke> invokes = new List<Player.PendingInvoke>();

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new Player.PendingInvoke { method = methodName, due = Time.time + time, rate = -1f });
        }
        public void CancelInvoke() { invokes.Clear(); }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Player.FindMethod(GetType(), methodName, value != null ? 1 : 0) ?? Player.FindMethod(GetType(), methodName, -1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return StartCoroutine(e, methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            coroutines.Add(co);
            co.Advance();
            return co;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.root == routine) c.Stop();
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.methodName == methodName) c.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray()) c.Stop();
        }
    }
}
