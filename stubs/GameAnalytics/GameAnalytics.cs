// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): nothing is sent; every event is recorded in
// GameAnalytics.RecordedEvents, in order, for tests to read, and written to the log.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        /// <summary>One call made to the SDK: the method name and its arguments.</summary>
        public class RecordedEvent
        {
            public string Method { get; private set; }
            public object[] Arguments { get; private set; }
            internal RecordedEvent(string method, object[] arguments) { Method = method; Arguments = arguments; }
            public override string ToString() { return Method + "(" + string.Join(", ", Arguments.Select(a => a == null ? "null" : a.ToString())) + ")"; }
        }

        static readonly List<RecordedEvent> _events = new List<RecordedEvent>();

        static GameAnalytics() { Player.ResetHooks.Add(_events.Clear); }

        /// <summary>The events recorded so far (the stand-in's record for tests; cleared by Player.Reset()).</summary>
        public static IList<RecordedEvent> RecordedEvents { get { return _events.AsReadOnly(); } }

        static void Record(string method, params object[] args)
        {
            _events.Add(new RecordedEvent(method, args));
            Player.LogCall("GameAnalytics", _events[_events.Count - 1].ToString());
        }

        public static void NewDesignEvent(string eventName) { Record("NewDesignEvent", eventName); }

        public static void NewDesignEvent(string eventName, float eventValue) { Record("NewDesignEvent", eventName, eventValue); }

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType)
        {
            Record("NewBusinessEvent", currency, amount, itemType, itemId, cartType);
        }

        public static void NewBusinessEventGooglePlay(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
        {
            Record("NewBusinessEventGooglePlay", currency, amount, itemType, itemId, cartType, receipt, signature);
        }
    }
}
