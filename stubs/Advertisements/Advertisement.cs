// Stand-in for Unity Ads (UnityEngine.Advertisements): the service is initialized from the start, as Unity's
// built-in Ads service is, and always has an ad ready; a shown ad plays out (nothing is displayed) and reports
// ShowResult.Finished to its callback on the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        static readonly List<string> _shown = new List<string>();
        static string _gameId;
        static bool _testMode;

        static Advertisement() { Player.ResetHooks.Add(() => { isShowing = false; _shown.Clear(); }); }

        public static bool isInitialized { get { return true; } }
        public static bool isShowing { get; private set; }

        /// <summary>The placements of the ads shown so far, in order ("video" for the default one); the stand-in's record for tests.</summary>
        public static IList<string> ShownPlacements { get { return _shown.AsReadOnly(); } }

        public static void Initialize(string gameId) { Initialize(gameId, false); }
        public static void Initialize(string gameId, bool testMode)
        {
            _gameId = gameId;
            _testMode = testMode;
        }

        public static bool IsReady() { return IsReady(null); }
        public static bool IsReady(string placementId) { return !isShowing; }

        public static void Show() { Show(null, null); }
        public static void Show(string placementId) { Show(placementId, null); }
        public static void Show(ShowOptions options) { Show(null, options); }

        public static void Show(string placementId, ShowOptions options)
        {
            Action<ShowResult> callback = options == null ? null : options.resultCallback;
            if (isShowing)
            {
                Player.NextFrame(() => { if (callback != null) callback(ShowResult.Failed); });
                return;
            }
            isShowing = true;
            _shown.Add(placementId ?? "video");
            Player.NextFrame(() =>
            {
                isShowing = false;
                if (callback != null) callback(ShowResult.Finished);
            });
        }
    }
}
