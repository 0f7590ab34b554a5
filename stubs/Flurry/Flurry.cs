// Stand-in for the Flurry Analytics Unity plugin (namespace Analytics: MonoSingleton<T>, Flurry,
// EventRecordStatus): nothing is sent; every logged event is recorded in Flurry.RecordedEvents for tests, and
// each call is written to the log.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Analytics
{
    public enum EventRecordStatus { Failed, Recorded, UniqueCountExceeded, ParamsCountExceeded, LogCountExceeded, LoggingDelayed }

    /// <summary>The one instance of T: found in the scene, or made on a new object kept across scene loads.</summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        var go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);
                        _instance = go.AddComponent<T>();
                    }
                }
                return _instance;
            }
        }
    }

    public sealed class Flurry : MonoSingleton<Flurry>
    {
        /// <summary>One logged event: its name and parameters (null when none were given).</summary>
        public class RecordedEvent
        {
            public string Name { get; private set; }
            public Dictionary<string, string> Parameters { get; private set; }
            internal RecordedEvent(string name, Dictionary<string, string> parameters) { Name = name; Parameters = parameters; }
        }

        // Flurry keeps at most 10 parameters per event.
        const int MaxParameters = 10;
        static readonly List<RecordedEvent> _events = new List<RecordedEvent>();

        static Flurry() { Player.ResetHooks.Add(_events.Clear); }

        /// <summary>The events recorded so far (the stand-in's record for tests; cleared by Player.Reset()).</summary>
        public static IList<RecordedEvent> RecordedEvents { get { return _events.AsReadOnly(); } }

        public EventRecordStatus LogEvent(string eventName) { return LogEvent(eventName, null); }

        public EventRecordStatus LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            Player.LogCall("Flurry", "LogEvent(" + eventName + (parameters == null ? "" : ", " + JsonConvert.SerializeObject(parameters)) + ")");
            if (string.IsNullOrEmpty(eventName)) return EventRecordStatus.Failed;
            if (parameters != null && parameters.Count > MaxParameters) return EventRecordStatus.ParamsCountExceeded;
            _events.Add(new RecordedEvent(eventName, parameters == null ? null : new Dictionary<string, string>(parameters)));
            return EventRecordStatus.Recorded;
        }
    }
}
