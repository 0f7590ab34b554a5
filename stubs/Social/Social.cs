// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: the active platform (Unity's Local one,
// or Google Play Games once activated) authenticates a local user on the next frame and keeps, per
// achievement id, the highest progress reported, readable through Social.RecordedProgress. Each sign-in and
// report is written to the log.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }

    /// <summary>A user of this device: signing in always succeeds, on the next frame.</summary>
    class LocalUser : ILocalUser
    {
        internal LocalUser(string id) { this.id = id; }
        public string id { get; private set; }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            Player.LogCall("Social", "Authenticate(" + id + ")");
            Player.NextFrame(() =>
            {
                authenticated = true;
                if (callback != null) callback(true);
            });
        }
    }

    /// <summary>Unity's default platform; it keeps achievements on this device.</summary>
    public class Local : ISocialPlatform
    {
        readonly LocalUser _user = new LocalUser("0");
        public ILocalUser localUser { get { return _user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Social.Record(localUser, achievementID, progress, callback);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly Dictionary<string, double> _progress = new Dictionary<string, double>();
        static ISocialPlatform _active;

        static Social() { Player.ResetHooks.Add(() => { _progress.Clear(); _active = null; }); }

        public static ISocialPlatform Active
        {
            get { return _active ?? (_active = new Local()); }
            set { _active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Active.ReportProgress(achievementID, progress, callback);
        }

        /// <summary>The highest progress reported per achievement id (the stand-in's record for tests).</summary>
        public static IDictionary<string, double> RecordedProgress { get { return new Dictionary<string, double>(_progress); } }

        /// <summary>Keeps the highest progress for the id; refused (false) until the user is signed in.</summary>
        internal static void Record(ILocalUser user, string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(achievementID);
            Player.LogCall("Social", "ReportProgress(" + achievementID + ", " + progress.ToString(CultureInfo.InvariantCulture) + ")" + (ok ? "" : ": refused"));
            if (ok)
            {
                double old;
                if (!_progress.TryGetValue(achievementID, out old) || progress > old) _progress[achievementID] = progress;
            }
            Player.NextFrame(() => { if (callback != null) callback(ok); });
        }
    }
}
