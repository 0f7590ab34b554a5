/*
 * Drives the three daily features through the menu: the daily mission card and its match, the
 * daily sports challenge won in a football match and paid from the menu before a new one replaces
 * it after its timer, and the login reward popup across restarts, including the fifth-day unlock
 * and its 500-coin fallback. Yesterday is one day before the game's own server-or-device time;
 * written into lastDailyRewardDate, it makes a login reward due at the next check.
 */
using System;
using System.Linq;
using Serializer;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

/// <summary>The daily mission, the daily sports challenge and the daily login reward.</summary>
public class DailyTests : MenuMatchTest
{
    /// <summary>
    /// Path prefix of the login reward popup under the menu canvas.
    /// </summary>
    const string Reward = "Canvas/Main/DailyRewardPopup/";

    static DateTime Yesterday { get { return Gm.GetServerOrDeviceTime().AddDays(-1); } }

    [Fact]
    public void TheDailyMissionCardTurnsToTodaysMissionWhichIsPlayedAndCounted()
    {
        OpenMenu();
        Press("Canvas/Main/SuperstarStadiumButton");
        // The play button stays disabled until the card has turned to today's mission, which the
        // 1.5 s run lets happen.
        Assert.False(Find("Canvas/SuperstarStadium/PlayButton").GetComponent<Button>().interactable);
        Player.Run(1.5f);
        // Today's mission is looked up with the same time the game uses, so the card must show its
        // localized name.
        Mission today = Gm.GetDailyMission(Gm.GetServerOrDeviceTime());
        Assert.Equal(LocalizationManager.Instance.GetString(today.missionName), Text("Canvas/SuperstarStadium/Card/CardMission(Clone)/Content/Name"));

        Press("Canvas/SuperstarStadium/PlayButton");
        TapTutorial();
        // Every daily mission asks for at most four helmets.
        SmashHelmets(4);
        EndGame();
        TakeNormalReward();

        Assert.Equal("SuperstarStadium", ActiveScreen());
        Assert.True(Gm.IsDailyMissionCompleted(today));
        Assert.Contains(today.id, Saved().completedDailyMissions);
        // The save holds 200 coins after a start with none.
        Assert.Equal(200, Saved().coins);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheSportsChallengeIsWonInAMatchPaysFromTheMenuAndANewOneComesAfterTheTimer()
    {
        DailySportsChallenge challenge = null;
        Play(GameMode.Football, s =>
        {
            s.level = 94; s.p1Car = 1; s.p2Car = 1; s.p1Helmet = 940; s.p2Helmet = 951;
            // With today's login reward marked as taken, no login reward falls due during this
            // test.
            Gm.PlayerData.lastDailyRewardDate = Gm.GetServerOrDeviceTime();
            challenge = StaticDataObjects.DailySportsChallenges[0].InstantiatedChallenge();
            // Lowering the requirement to two goals lets two scored goals complete the challenge.
            challenge.endConditions[0].amountRequired = 2;
            Gm.PlayerData.dailySportsChallenge = challenge;
        });
        ScoreCounter sc = UnityEngine.Object.FindObjectOfType<ScoreCounter>();
        for (int goals = 0; goals < 2; goals++)
        {
            // Up to 900 frames are stepped until the launcher has enabled the ball's collider,
            // that is, fired it.
            for (int i = 0; i < 900 && !sc.ball.GetComponent<Collider2D>().enabled; i++)
                Player.Step();
            Player.Run(0.5f);
            sc.ball.transform.position = sc.redGoal.transform.position;
            Assert.True(Player.Contact(sc.ball, sc.redGoal));
            Player.Run(1f);
        }
        Assert.True(challenge.completed);
        // Completing the challenge sets waitingForNewLevel, which stays set until the
        // new-challenge timer runs out.
        Assert.True(Gm.PlayerData.waitingForNewLevel);

        Assert.True(Player.Click(Find("HUD/BackButton")));
        Player.Step(5);
        Assert.Equal("DAILY CHALLENGE COMPLETE", Text("Canvas/Popups/DailyChallengeRewardPopup(Clone)/Title"));
        Press("Canvas/Popups/DailyChallengeRewardPopup(Clone)/Button1");
        // The payment is taken from the menu popup: 250 coins in the save and 2 upgrade points for
        // the character of the challenge's first reward.
        Assert.Equal(250, Saved().coins);
        Assert.Equal(2, Saved().characterUpgradePoints[challenge.rewards[0].characterId]);
        Assert.StartsWith("NEW CHALLENGE OPENS IN", Text("Canvas/Main/DailyChallengePanel/Details/Time/Text"));

        // Moving newSportsChallengeTime one second into the past ends the wait at the next check
        // within the 1.5 s run.
        Gm.PlayerData.newSportsChallengeTime = Gm.GetServerOrDeviceTime().AddSeconds(-1);
        Player.Run(1.5f);
        Assert.False(Gm.PlayerData.waitingForNewLevel);
        Assert.NotSame(challenge, Gm.PlayerData.dailySportsChallenge);
        // The replacement challenge starts with no progress.
        Assert.Equal(0, Gm.PlayerData.dailySportsChallenge.endConditions[0].amountComplete);
        // The open panel shows the new challenge with its reward, without the old countdown.
        Assert.Equal("0/" + Gm.PlayerData.dailySportsChallenge.endConditions[0].amountRequired, Text("Canvas/Main/DailyChallengePanel/Details/Status"));
        // GameObject.Find returns null for inactive objects, so a hidden countdown row passes as
        // well as a removed one.
        Assert.Null(GameObject.Find("Canvas/Main/DailyChallengePanel/Details/Time"));
        Find("Canvas/Main/DailyChallengePanel/Details/Reward");
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheLoginRewardPaysOnceADayCountingTheDays()
    {
        OpenMenu(dailyReward: true);
        // Seven seconds let the popup pay the first day's 100 coins and tick Day1.
        Player.Run(7f);
        Assert.Equal(100, Gm.PlayerData.coins);
        Assert.True(Find(Reward + "FirstSetOfDays/Day1/CheckMark").GetComponent<Image>().enabled);
        Assert.StartsWith("NEXT REWARD IN", Text(Reward + "TimeUntilReward/Label"));
        Press(Reward + "CloseButton");

        // A restart on the same day shows no popup and pays nothing more.
        Restart("Menu");
        Player.Run(1f);
        Assert.Null(GameObject.Find("Canvas/Main/DailyRewardPopup"));
        Assert.Equal(100, Gm.PlayerData.coins);

        // Backdating the last reward by one day makes day 2 due: its 150 coins on top of 100 give
        // 250.
        Gm.PlayerData.lastDailyRewardDate = Yesterday;
        Restart("Menu");
        Player.Run(1f);
        Assert.Equal("150", Text(Reward + "FirstSetOfDays/Day2/RewardLabel"));
        Assert.Equal(250, Gm.PlayerData.coins);
        Assert.Equal(2, Saved().dailyRewardDay);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheFifthDayGivesALockedItemOrFiveHundredCoinsWhenNothingIsLocked()
    {
        Start("Menu");
        // Day 4 taken yesterday makes day 5 due at the next check.
        Gm.PlayerData.dailyRewardDay = 4;
        Gm.PlayerData.lastDailyRewardDate = Yesterday;
        Player.Run(1.5f);
        Assert.Equal("YOU GOT", Text("Canvas/Popups/WinPopup(Clone)/Title"));
        // Exactly one of car 3 and arena 2 is unlocked (XOR), and no coins are paid for it.
        Assert.True(Gm.PlayerData.openCarIds.Contains(3) ^ Gm.PlayerData.openLevelIds.Contains(2));
        Assert.Equal(0, Gm.PlayerData.coins);
        Player.Run(3f);
        Press(Reward + "CloseButton");

        // With car 3 and arena 2 both owned, nothing is left to unlock; day 9 taken yesterday
        // makes day 10 due, the fifth of the second set, and it pays 500 coins instead.
        Gm.AddItemToPlayersCollection(ItemType.Car, 3, false);
        Gm.AddItemToPlayersCollection(ItemType.Level, 2, false);
        Gm.PlayerData.dailyRewardDay = 9;
        Gm.PlayerData.lastDailyRewardDate = Yesterday;
        Restart("Menu");
        Player.Run(1.5f);
        Assert.Equal("500", Text("Canvas/Popups/TextWithCoinShowerPopup(Clone)/Title"));
        Assert.Equal(500, Gm.PlayerData.coins);
        // The second set of days is labeled from 6.
        Assert.Equal("6", Text(Reward + "NextSetOfDays/Day1/DayLabel"));
        Assert.Empty(Player.Exceptions);
    }
}
