// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the per-object API, enabling,
// Invoke by name and coroutines (run by Player's frame loop).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
        public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
        public override string name { get { return _gameObject == null ? base.name : _gameObject.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        public bool CompareTag(string t) { return _gameObject.CompareTag(t); }

        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { _gameObject.GetComponents(results); }
        public Component GetComponentInChildren(Type t) { return _gameObject.GetComponentInChildren(t); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type t) { return _gameObject.GetComponentsInChildren(t); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive) { return _gameObject.GetComponentsInChildren(t, includeInactive); }
        public void GetComponentsInChildren<T>(List<T> results) { _gameObject.GetComponentsInChildren(results); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { _gameObject.GetComponentsInChildren(includeInactive, results); }
        public Component GetComponentInParent(Type t) { return _gameObject.GetComponentInParent(t); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return _gameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string m) { _gameObject.SendMessage(m); }
        public void SendMessage(string m, object v) { _gameObject.SendMessage(m, v); }
        public void SendMessage(string m, SendMessageOptions o) { _gameObject.SendMessage(m, o); }
        public void SendMessage(string m, object v, SendMessageOptions o) { _gameObject.SendMessage(m, v, o); }
        public void BroadcastMessage(string m) { _gameObject.BroadcastMessage(m); }
        public void BroadcastMessage(string m, object v) { _gameObject.BroadcastMessage(m, v); }
        public void BroadcastMessage(string m, object v, SendMessageOptions o) { _gameObject.BroadcastMessage(m, v, o); }
        public void SendMessageUpwards(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) { _gameObject.SendMessageUpwards(m, v, o); }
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

        public bool useGUILayout { get; set; }
        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new Player.PendingInvoke { method = methodName, due = Time.time + time, rate = -1f });
        }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(new Player.PendingInvoke { method = methodName, due = Time.time + time, rate = repeatRate });
        }
        public void CancelInvoke() { invokes.Clear(); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
        public bool IsInvoking() { return invokes.Count > 0; }
        public bool IsInvoking(string methodName) { return invokes.Exists(i => i.method == methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Player.FindMethod(GetType(), methodName, value != null ? 1 : 0) ?? Player.FindMethod(GetType(), methodName, -1);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new[] { value } : null);
            return StartCoroutine(e, methodName);
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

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
