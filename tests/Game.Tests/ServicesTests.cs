/*
 * Starts the menu scene and reads the calls each service recorded. The checks cover three areas:
 * achievement progress reaching the platform's Social layer, analytics events reaching
 * GameAnalytics and Flurry in the expected form, and the PlayFab manager logging in at start and
 * reporting its result.
 */
using System.Collections.Generic;
using System.Linq;
using Analytics;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Achievement = AchievementManager.AchievementType;

/// <summary>Achievements through Google Play Games, analytics through GameAnalytics and Flurry; PlayFab's id.</summary>
public class ServicesTests : MatchTest
{
    [Fact]
    public void ProgressCountsTowardsEachTierAndIsLostBeforeSignIn()
    {
        Start("Menu");
        // Progress set on a new manager before the game has signed in reaches nothing, so no
        // progress is recorded.
        new AchievementManager().SetAchievementValue(Achievement.CompleteMissions, 5);
        Player.Step();
        Assert.Empty(Social.RecordedProgress);

        AchievementManager achievements = Gm.AchievementManager;
        achievements.SetAchievementValue(Achievement.WinSoccerGames, 5);
        achievements.CompleteAchievementType(Achievement.UseUpgradePoints, 200);
        Player.Step();
        IDictionary<string, double> progress = Social.RecordedProgress;
        // Progress is sent as a percentage of each tier: 5 wins give 50% of one tier and 2.5% of
        // another, which implies tiers of 10 and 200.
        Assert.Equal(50.0, progress["ACHIEVEMENT_ID_1"]);
        Assert.Equal(2.5, progress["ACHIEVEMENT_ID_2"]);
        Assert.Equal(100.0, progress["ACHIEVEMENT_ID_9"]);
        // Only the achievements that were advanced get a report, so ID_8 has none.
        Assert.False(progress.ContainsKey("ACHIEVEMENT_ID_8"));
    }

    [Fact]
    public void AnEventIsNamedByItsHierarchyAndParametersAndCarriesItsValue()
    {
        Start("Menu");
        // A marker event lets the check skip whatever events the start of the scene logged.
        GameAnalytics.NewDesignEvent("before");
        AnalyticsController.Event("Buy", new[] { "Shop", "Coins" }, new Dictionary<string, string> { { "value", "3.5" }, { "pack", "small" }, { "from", "menu" } });
        AnalyticsController.Event("Voted", null, new Dictionary<string, string> { { "New Sport 1", "Boxing" } });

        // For Buy, the name joins the hierarchy, the event name, then from and pack as "key -
        // value", all with colons, and the value 3.5 becomes the event's number. Voted has no
        // hierarchy, and its parameter does not appear, so its name is the bare event name.
        Assert.Equal(new[] { "NewDesignEvent(Shop:Coins:Buy:from - menu:pack - small, 3.5)", "NewDesignEvent(Voted)" },
            GameAnalytics.RecordedEvents.SkipWhile(e => e.ToString() != "NewDesignEvent(before)").Skip(1).Select(e => e.ToString()));
        // Flurry gets the plain event names, and its value parameter stays the string "3.5".
        Assert.Equal(new[] { "Buy", "Voted" }, Flurry.RecordedEvents.Skip(Flurry.RecordedEvents.Count - 2).Select(e => e.Name));
        Assert.Equal("3.5", Flurry.RecordedEvents[Flurry.RecordedEvents.Count - 2].Parameters["value"]);
    }

    [Fact]
    public void PlayFabLogsInAtTheStartAndTheSettingsShowItsId()
    {
        Start("Menu");
        Player.Step(5);
        Assert.True(Gm.PlayfabManager.Initialized);
        Assert.True(Player.Click(GameObject.Find("Canvas/Main/SettingsButton")));
        Player.Step(5);
        Assert.Equal("id: " + Gm.PlayerData.playfabID, GameObject.Find("Canvas/Settings").transform.Find("PlayfabIDText").GetComponent<Text>().text);
    }

    [Fact]
    public void TheInitializedEventSeesThisLoginsResult()
    {
        PlayfabManager.LoginResult seen = PlayfabManager.LoginResult.NA;
        // The handler reads loginResult at the moment the event fires, so the test checks that the
        // result is already set by then.
        PlayfabManager.InitializedEvent handler = () => seen = Gm.PlayfabManager.loginResult;
        PlayfabManager.PlayfabInitialized += handler;
        try
        {
            Start("Menu");
            Player.Step(5);
        }
        finally { PlayfabManager.PlayfabInitialized -= handler; }
        // NA would mean that the event never fired or fired before any result was set.
        Assert.NotEqual(PlayfabManager.LoginResult.NA, seen);
        Assert.Equal(Gm.PlayfabManager.loginResult, seen);
    }
}
