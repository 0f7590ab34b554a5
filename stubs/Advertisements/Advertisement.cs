// Stand-in for Unity Ads (UnityEngine.Advertisements): the service is initialized from the start, as Unity's
// built-in Ads service is, and always has an ad ready; a shown ad plays out (nothing is displayed) and reports
// to its callback on the next frame how it ended: Finished, unless the host said otherwise for it (NextResult).
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static readonly List<string> _shown = new List<string>();
        static bool _showing;

        static Advertisement() { Player.ResetHooks.Add(() => { _showing = false; _shown.Clear(); NextResult = ShowResult.Finished; }); }

        /// <summary>The placements of the ads shown so far, in order ("video" for the default one); the stand-in's record for tests.</summary>
        public static IList<string> ShownPlacements { get { return _shown.AsReadOnly(); } }

        /// <summary>How the next ad shown ends, as the user watches it (the host's setting); back to Finished after it.</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        public static bool IsReady() { return IsReady(null); }
        public static bool IsReady(string placementId) { return !_showing; }

        public static void Show() { Show(null, null); }

        public static void Show(string placementId, ShowOptions options)
        {
            Action<ShowResult> callback = options == null ? null : options.resultCallback;
            if (_showing)
            {
                Player.NextFrame(() => { if (callback != null) callback(ShowResult.Failed); });
                return;
            }
            _showing = true;
            _shown.Add(placementId ?? "video");
            ShowResult result = NextResult;
            NextResult = ShowResult.Finished;
            Player.NextFrame(() =>
            {
                _showing = false;
                if (callback != null) callback(result);
            });
        }
    }
}
