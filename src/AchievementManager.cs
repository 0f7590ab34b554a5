/*
 * Maps game progress onto Google Play Games achievements through Unity's Social API. Initialize
 * must succeed first. It configures and activates the Play Games platform, then authenticates the
 * local user. Only a successful callback sets the flag that both reporting methods check.
 * SetAchievementValue reports a percentage to every achievement of the given type, while
 * CompleteAchievementType reports 100 percent only to entries whose threshold equals the passed
 * value.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class AchievementManager
{

    /// <summary>
    /// Categories of tracked progress; several achievements may share one type with different
    /// thresholds.
    /// </summary>
    public enum AchievementType
    {
        WinSoccerGames,
        PlayMultiplayerMatches,
        ShareClips,
        UnlockCharacters,
        CompleteMissions,
        UseUpgradePoints
    }

    /// <summary>
    /// Set only inside the authentication callback, so it stays false while sign-in is pending or
    /// after it fails, and reporting calls made in that time are dropped.
    /// </summary>
    private bool _initialized = false;

    /// <summary>
    /// Each entry holds the key, the type and the amount needed to complete it. Two entries of one
    /// type, such as 10 and 200 wins, are both updated by a single progress report.
    /// </summary>
    private Achievement[] _achievements = new Achievement[]
    {
        new Achievement("ACHIEVEMENT_ID_1",     AchievementType.WinSoccerGames,           10),
        new Achievement("ACHIEVEMENT_ID_2",     AchievementType.WinSoccerGames,           200),
        new Achievement("ACHIEVEMENT_ID_3",     AchievementType.PlayMultiplayerMatches,   10),
        new Achievement("ACHIEVEMENT_ID_4",     AchievementType.ShareClips,               1),
        new Achievement("ACHIEVEMENT_ID_5",     AchievementType.UnlockCharacters,         4),
        new Achievement("ACHIEVEMENT_ID_6",     AchievementType.CompleteMissions,         5),
        new Achievement("ACHIEVEMENT_ID_7",     AchievementType.CompleteMissions,         25),
        new Achievement("ACHIEVEMENT_ID_8",     AchievementType.UseUpgradePoints,         20),
        new Achievement("ACHIEVEMENT_ID_9",     AchievementType.UseUpgradePoints,         200)
    };

    private class Achievement
    {
        internal string achievementKey;
        internal AchievementType type;
        internal int requiredAmount;

        internal Achievement(string achievementKey, AchievementType type, int requiredAmount)
        {
            this.achievementKey = achievementKey;
            this.type = type;
            this.requiredAmount = requiredAmount;
        }
    }

    public void Initialize()
    {
        // A repeat call after success does nothing; after a failed sign-in, a later call
        // configures and activates the platform again and retries authentication.
        if (_initialized)
        {
            return;
        }

        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        // Enable debugging output (recommended)
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
        // Authentication is asynchronous, so this method returns before _initialized can change.
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Debug.Log("Social auth succesful");
                _initialized = true;
            }
            else
            {
                Debug.Log("Social auth failed");
            }
        });
    }

    public void SetAchievementValue(AchievementType type, int progress)
    {
        Debug.Log("Achiev before if");
        if (!_initialized)
        {
            return;
        }
        Debug.Log("Achiev after if");
        foreach (Achievement achievement in _achievements)
        {
            Debug.Log("Achiev for");
            if (achievement.type == type)
            {
                Debug.Log("Achiev inside for if");
                // Progress is a percentage of requiredAmount, computed in double to avoid integer
                // division: 5 wins give 5/10*100 = 50 for the 10-win entry and 5/200*100 = 2.5 for
                // the 200-win entry.
                Social.ReportProgress(achievement.achievementKey, ((double)progress / (double)achievement.requiredAmount) * 100, (bool success) =>
                {

                });

                Debug.Log("Report achievement " + type + " progress: " + progress + " / " + achievement.requiredAmount);
            }
        }
    }

    public void CompleteAchievementType(AchievementType type, int value)
    {
        if (!_initialized)
        {
            return;
        }
        foreach (Achievement achievement in _achievements)
        {
            // Matches on exact equality with the threshold, so a value of 25 for CompleteMissions
            // completes only the 25-mission entry, and a value that matches no entry reports
            // nothing.
            if (achievement.type == type && achievement.requiredAmount == value)
            {
                Social.ReportProgress(achievement.achievementKey, 100, (bool success) =>
                {

                });

                Debug.Log("Report achievement " + type + " progress: done");
            }
        }
    }
}
