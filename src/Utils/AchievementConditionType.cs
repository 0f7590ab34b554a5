/*
 * Five kinds of achievement condition, with Free as the zero value.
 */
namespace Utils
{
    public enum AchievementConditionType { Free, Mission, MissionsCompleted, GamesPlayed1PScore, FlawlessVictories }
}
