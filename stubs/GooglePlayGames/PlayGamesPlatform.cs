// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): there is no Play
// Games service here. Activate makes it Social.Active; it signs in a local player on the next frame and
// records achievement progress through Social (Social.RecordedProgress). Each call is written to the log.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform _instance;
        readonly LocalUser _user = new LocalUser("g00000000000000000001");

        public static PlayGamesPlatform Instance { get { return _instance ?? (_instance = new PlayGamesPlatform()); } }
        public static bool DebugLogEnabled { get; set; }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            Player.LogCall("PlayGamesPlatform", "InitializeInstance()");
            _instance = new PlayGamesPlatform();
        }

        public static PlayGamesPlatform Activate()
        {
            Player.LogCall("PlayGamesPlatform", "Activate()");
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return _user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Social.Record(localUser, achievementID, progress, callback);
        }
    }
}
