// Stand-in for UnityEngine.Animator, AnimatorStateInfo and AnimatorOverrideController: no clip is
// evaluated. The animator keeps its parameters and its current state (the state played, or the state a
// trigger leads to), and sends the animation events listed for a trigger or state on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly int _fullPathHash, _shortNameHash;
        readonly float _length;

        internal AnimatorStateInfo(string stateName, float length)
        {
            _fullPathHash = Animator.StringToHash("Base Layer." + stateName);
            _shortNameHash = Animator.StringToHash(stateName);
            _length = length;
        }

        public int fullPathHash { get { return _fullPathHash; } }
        public float length { get { return _length; } }
        /// <summary>Matches the state's name or its full path ("Base Layer.Name").</summary>
        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return _fullPathHash != 0 && (hash == _fullPathHash || hash == _shortNameHash);
        }
    }

    /// <summary>
    /// Besides Unity's API it holds, as prefab data, what its controller would do:
    /// "defaultState" (entered when the object comes on), "transitions" (trigger name to the state it
    /// leads to; otherwise the state is named after the trigger), "events" (trigger or state name to the
    /// method names its clip calls), "eventDelay" (frames until those are sent) and "clipLength".
    /// </summary>
    public class Animator : Behaviour
    {
        public string defaultState = "Idle";
        public Dictionary<string, string> transitions = new Dictionary<string, string>();
        public Dictionary<string, string[]> events = new Dictionary<string, string[]>();
        public int eventDelay = 3;
        public float clipLength = 1f;
        public float speed = 1f;
        public RuntimeAnimatorController runtimeAnimatorController;

        class PendingEvent { public string method; public int frame; }

        [NonSerialized] readonly Dictionary<int, bool> _bools = new Dictionary<int, bool>();
        [NonSerialized] readonly Dictionary<int, float> _floats = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, int> _ints = new Dictionary<int, int>();
        [NonSerialized] readonly List<int> _triggers = new List<int>();
        [NonSerialized] readonly List<PendingEvent> _events = new List<PendingEvent>();
        [NonSerialized] string _state;
        [NonSerialized] float _stateTime;
        [NonSerialized] bool _live;

        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();

        static Animator() { ComponentLoop.Ensure(); }

        /// <summary>Unity's name hash (CRC-32 of the UTF-8 name); the name is remembered for Play(hash).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            int hash = (int)~crc;
            lock (_names) _names[hash] = name;
            return hash;
        }

        static string NameOf(int hash)
        {
            string name;
            lock (_names) return _names.TryGetValue(hash, out name) ? name : null;
        }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id)
        {
            if (Sync() && !_triggers.Contains(id)) _triggers.Add(id);
        }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { Sync(); _triggers.Remove(id); }

        public void SetBool(int id, bool value) { if (Sync()) _bools[id] = value; }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!Sync() || stateName == null) return;
            int dot = stateName.LastIndexOf('.');
            Enter(dot >= 0 ? stateName.Substring(dot + 1) : stateName, null, normalizedTime);
        }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Play(NameOf(stateNameHash), layer, normalizedTime); }

        /// <summary>The current state; an animator that is off answers an empty state, as Unity's does.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (!Sync() || _state == null) return default(AnimatorStateInfo);
            float length = Mathf.Max(clipLength, 0f);
            return new AnimatorStateInfo(_state, length);
        }

        /// <summary>
        /// Enters a state (by a trigger or Play) and queues the events listed for the trigger and the
        /// state. Play without a time leaves a state that is already playing as it is.
        /// </summary>
        void Enter(string state, string trigger, float normalizedTime)
        {
            bool keepTime = float.IsNegativeInfinity(normalizedTime);
            if (keepTime && trigger == null && state == _state) return;
            _state = state;
            _stateTime = keepTime ? 0f : normalizedTime * Mathf.Max(clipLength, 0f);
            if (events == null) return;
            var methods = new List<string>();
            string[] listed;
            if (trigger != null && events.TryGetValue(trigger, out listed)) methods.AddRange(listed);
            if (state != trigger && events.TryGetValue(state, out listed)) methods.AddRange(listed);
            foreach (string m in methods) _events.Add(new PendingEvent { method = m, frame = Time.frameCount + Math.Max(1, eventDelay) });
        }

        /// <summary>
        /// Notices enable/disable: an animator that comes on enters its default state; one that goes
        /// off forgets its parameters, triggers, state and pending events, as Unity's does.
        /// Answers whether the animator is running.
        /// </summary>
        bool Sync()
        {
            bool live = enabled && gameObject != null && gameObject.inScene && gameObject.activeInHierarchy;
            if (live == _live) return live;
            _live = live;
            _bools.Clear(); _floats.Clear(); _ints.Clear(); _triggers.Clear(); _events.Clear();
            _state = null;
            _stateTime = 0f;
            if (live && !string.IsNullOrEmpty(defaultState)) Enter(defaultState, null, 0f);
            return live;
        }

        /// <summary>One animator update (after Update): triggers are taken in the order set, then due events are sent.</summary>
        internal void Advance()
        {
            if (!Sync()) return;
            _stateTime += Time.deltaTime * speed;
            foreach (int id in _triggers.ToArray())
            {
                string trigger = NameOf(id) ?? id.ToString();
                string state;
                if (transitions == null || !transitions.TryGetValue(trigger, out state)) state = trigger;
                Enter(state, trigger, float.NegativeInfinity);
            }
            _triggers.Clear();
            foreach (PendingEvent e in _events.Where(e => e.frame <= Time.frameCount).ToArray())
            {
                if (!_events.Contains(e)) continue;
                if (!Sync()) return;
                _events.Remove(e);
                gameObject.SendMessage(e.method, null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>Stands in for a controller with some clips replaced.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
    }
}
