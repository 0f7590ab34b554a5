/*
 * Plays missions chosen from the menu's pool rings through to their rewards and unlocks. A test
 * opens the menu with today's login reward marked taken, walks to a pool ring and starts a
 * mission. It then drives King of the Hill rounds by hitting helmets directly until player 1's
 * helmet lands on the ground. Results are read back from HUD texts, the ring's card names, the
 * current mission id and the save returned by Saved(). Some tests skip play by marking missions
 * complete through SetConditionTypeUpTo, and the last one builds a CollectableHandler by hand.
 */
using System;
using System.Linq;
using Serializer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utils;
using Xunit;

/// <summary>
/// The menus as the missions and the daily screens use them: taps that let the screen transition
/// end, texts, and a King of the Hill mission match played from its tutorial.
/// </summary>
public abstract class MenuMatchTest : MatchTest
{
    /// <summary>The menu on a new save; today's login reward is taken unless the test wants it.</summary>
    protected static void OpenMenu(bool dailyReward = false)
    {
        Start("Menu");
        // The date is written before the five steps, so the menu finds today's reward already
        // taken when it builds.
        if (!dailyReward)
            Gm.PlayerData.lastDailyRewardDate = Gm.GetServerOrDeviceTime();
        Player.Step(5);
    }

    protected static string Text(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    /// <summary>From the main screen to the mission ring of the Classic pool.</summary>
    protected static void OpenClassicPool()
    {
        Press("Canvas/Main/PlayButton");
        Press("Canvas/ModeSelection/MissionButton");
        Press("Canvas/MissionMenu/PlayButton");
    }

    /// <summary>The names the mission cards of the ring show, in mission order.</summary>
    protected static string[] CardNames()
    {
        // GetComponentsInChildren returns hierarchy order, so cards are sorted by id to compare
        // names in mission order.
        return Find("Canvas/MissionSelection/Ring").GetComponentsInChildren<MissionItem>().OrderBy(m => m.id).Select(m => m.nameText.text).ToArray();
    }

    protected static void TapTutorial()
    {
        // One step runs before the tutorial's play button is looked up; the click must land for
        // the match to start.
        Player.Step();
        Assert.True(Player.Click(Find("HUD/Tutorial/PlayButton")));
    }

    /// <summary>Player 1 smashes the helmets of CPU cars as they come, one every spawn interval.</summary>
    protected static void SmashHelmets(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Each hit after the first waits 8 s, one spawn interval, so that the next CPU car is
            // there; three smashes span 16 s.
            if (i > 0) Player.Run(8f);
            // Car 1's body against player 2's helmet counts as a smash for player 1.
            HitHelmet(2, Car(1).Body.gameObject);
        }
    }

    /// <summary>Player 1's helmet hits the ground: the King of the Hill game ends.</summary>
    protected static void EndGame()
    {
        HitHelmet(1, Find("Level1(Clone)/Ground"));
        // Two seconds let the end of the game and its results run.
        Player.Run(2f);
    }

    /// <summary>The mission complete bar's button opens the reward choice; the normal reward is taken.</summary>
    protected static void TakeNormalReward()
    {
        Press("HUD/SliderPanel/MissionCompleteBar/Button");
        Press("HUD/ChooseMissionReward/NormalReward");
    }
}

/// <summary>Missions from the pool ring, their rewards and unlocks.</summary>
public class MissionTests : MenuMatchTest
{
    [Fact]
    public void AMissionChosenOnThePoolRingIsPlayedToItsRewardAndOpensTheNextOne()
    {
        OpenMenu();
        Press("Canvas/Main/PlayButton");
        Press("Canvas/ModeSelection/MissionButton");
        Assert.Equal("CLASSIC", Text("Canvas/MissionMenu/Title"));
        Press("Canvas/MissionMenu/PlayButton");
        // On a new save only the first Classic mission is open; the other three show LOCKED.
        Assert.Equal(new[] { "HELMET SMASHER", "LOCKED", "LOCKED", "LOCKED" }, CardNames());

        Press("Canvas/MissionSelection/PlayButton");
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        TapTutorial();
        Assert.Equal("Smash 3 helmets", Text("HUD/MissionModeUI/PopUp/Description"));
        SmashHelmets(3);
        EndGame();
        Assert.Equal("MISSION COMPLETE", Text("HUD/KothModeUI/FinalScore"));
        Press("HUD/SliderPanel/MissionCompleteBar/Button");
        // The normal reward pays 100 coins, so a save that starts at 0 then holds 100.
        Assert.Equal("100", Text("HUD/ChooseMissionReward/NormalReward/Amount"));
        Press("HUD/ChooseMissionReward/NormalReward");

        // Back on the ring: paid, saved, the next mission open and moved to.
        Assert.Equal("MissionSelection", ActiveScreen());
        Assert.Equal(100, Saved().coins);
        // Pool 0 is the Classic pool, and mission 17 is listed among its finished missions.
        Assert.Contains(17, Saved().missionPools[0].finishedMissionIds);
        Assert.Equal(new[] { "HELMET SMASHER", "STAR COLLECTOR", "LOCKED", "LOCKED" }, CardNames());
        // Four seconds let the ring turn to the newly opened mission, id 25.
        Player.Run(4f);
        Assert.Equal(25, Gm.currentMission.id);
        // Completing mission 17 unlocks car 62.
        Assert.Equal("CAR 62", Text("Canvas/Popups/ItemUnlockedPopup(Clone)/Description"));
        Assert.Contains(62, Saved().openCarIds);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void InACollectMissionOnlyTheStarsCount()
    {
        OpenMenu();
        OpenClassicPool();
        // Mission 0 is marked complete as 3 smashes would complete it, which opens mission 25
        // without playing.
        Gm.CurrentMissionPool.missions[0].instantiatedMission().SetConditionTypeUpTo(Mission.EndConditionType.SmashHelmets, 3);
        Swipe("Canvas/MissionSelection/Ring", 1);
        Assert.Equal(25, Gm.currentMission.id);
        Press("Canvas/MissionSelection/PlayButton");
        TapTutorial();

        // A smash gives this mission no progress: the score stays 0/3.
        HitHelmet(2, Car(1).Body.gameObject);
        Assert.Equal("0/3", Text("HUD/KothModeUI/Score"));
        // Driving into the star counts, and one step later the score reads 1/3.
        Assert.True(Player.Contact(Car(1).Body.gameObject, Find("Star(Clone)")));
        Player.Step();
        Assert.Equal("1/3", Text("HUD/KothModeUI/Score"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void AnUnlockConditionReachedByTheStatisticsShowsItsItemWhenTheMenuOpens()
    {
        Play(GameMode.Classic, s =>
        {
            Gm.PlayerData.statistics.flawlessVictories = 29;
            Gm.PlayerData.lastDailyRewardDate = Gm.GetServerOrDeviceTime();
        });
        // Five hits on player 2's helmet and none on player 1's bring the flawless count from 29
        // to 30.
        for (int i = 0; i < 5; i++)
            HitHelmet(2, Car(1).Body.gameObject);
        Player.Run(3f);
        Assert.DoesNotContain(61, Gm.PlayerData.openCarIds);

        // Five steps after the HUD back button the menu shows the unlock popup, whose Extra text
        // reads 0 more.
        Assert.True(Player.Click(Find("HUD/BackButton")));
        Player.Step(5);
        Assert.Equal("CAR 61", Text("Canvas/Popups/ItemUnlockedPopup(Clone)/Description"));
        Assert.Equal("Win 0 more flawless victories to unlock", Text("Canvas/Popups/ItemUnlockedPopup(Clone)/Extra"));
        Assert.Contains(61, Saved().openCarIds);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ATapOnTheSlidingPoolRingStopsItOnThePoolItShows()
    {
        OpenMenu();
        Press("Canvas/Main/PlayButton");
        Press("Canvas/ModeSelection/MissionButton");
        // A fling: the finger lifts while still moving, so the ring slides on.
        Vector2 at = Find("Canvas/MissionMenu/Ring").transform.position;
        Player.SetTouch(1, at, TouchPhase.Began);
        Player.Step();
        // Four moves of 20 units, one per step, give the finger speed; it lifts at 80 units while
        // still moving, and two steps later the ring is still sliding.
        for (int i = 1; i <= 4; i++)
        {
            Player.SetTouch(1, at + Vector2.left * 20 * i, TouchPhase.Moved);
            Player.Step();
        }
        Player.SetTouch(1, at + Vector2.left * 80, TouchPhase.Ended);
        Player.Step(2);

        // A tap: touch down, read the title while the finger rests, then lift.
        Player.SetTouch(1, at, TouchPhase.Began);
        Player.Step();
        string shown = Text("Canvas/MissionMenu/Title");
        Player.SetTouch(1, at, TouchPhase.Ended);
        Player.Run(2f);
        // Two seconds later the title is unchanged, so the ring stopped on the pool it showed at
        // the tap.
        Assert.Equal(shown, Text("Canvas/MissionMenu/Title"));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ALockedPoolOpensForItsPriceAndALockedMissionCannotBeStartedButCanBeSkippedTo()
    {
        OpenMenu();
        Press("Canvas/Main/PlayButton");
        Press("Canvas/ModeSelection/MissionButton");
        // One swipe shows the Dinosaurs pool, which is locked: it has no play button and an unlock
        // price of 500.
        Swipe("Canvas/MissionMenu/Ring", 1);
        Assert.Equal("DINOSAURS", Text("Canvas/MissionMenu/Title"));
        Assert.Null(GameObject.Find("Canvas/MissionMenu/PlayButton"));
        Assert.Equal("500", Text("Canvas/MissionMenu/UnlockButton/Price"));

        // Too few coins: the shop opens instead.
        Gm.PlayerData.coins = 499;
        Press("Canvas/MissionMenu/UnlockButton");
        Assert.Equal("IAPShop", ActiveScreen());
        Press("Canvas/IAPShop/BackButton");
        Assert.Equal(499, Gm.PlayerData.coins);

        Gm.PlayerData.coins = 600;
        Press("Canvas/MissionMenu/UnlockButton");
        // 600 - 500 leaves 100 coins, and the opened lock is saved.
        Assert.Equal(100, Saved().coins);
        Assert.True(Saved().missionPools.Single(p => p.id == MissionPoolType.Dinosaurs).lockOpened);
        Press("Canvas/MissionMenu/PlayButton");
        Assert.Equal(new[] { "HATCHLINGS", "LOCKED", "LOCKED" }, CardNames());

        Swipe("Canvas/MissionSelection/Ring", 1);
        // The swipe makes mission 402 current even though it is locked, and its play button is not
        // interactable.
        Assert.Equal(402, Gm.currentMission.id);
        Assert.False(Find("Canvas/MissionSelection/PlayButton").GetComponent<Button>().interactable);
        // PlaySelectedMission is called directly, past the disabled button; a step later the scene
        // is still Menu.
        Find("Canvas/MissionSelection").GetComponent<MissionMenu>().PlaySelectedMission();
        Player.Step();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);

        // Skipping the open mission costs its reward and opens the next.
        Swipe("Canvas/MissionSelection/Ring", -1);
        // The skip button of the card with id 0, the open HATCHLINGS card.
        Assert.True(Player.Click(Find("Canvas/MissionSelection/Ring").GetComponentsInChildren<MissionItem>().Single(m => m.id == 0).skipButton));
        Player.Run(2f);
        // The skip spent the remaining 100 coins and raised the saved skip count to 1, while
        // mission 402 stays current.
        Assert.Equal(new[] { "HATCHLINGS", "STAMPEDE", "LOCKED" }, CardNames());
        Assert.Equal(402, Gm.currentMission.id);
        Assert.Equal(0, Saved().coins);
        Assert.Equal(1, Saved().playerProfile.missionSkipCount);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void HardcoreMissionsOpenOnceEveryMissionOfThePoolIsDone()
    {
        OpenMenu();
        OpenClassicPool();
        Press("Canvas/MissionSelection/HardcoreButton");
        // Before the pool is finished the hardcore button only shows this popup, and Button1
        // closes it.
        Assert.Equal("Complete all missions of this pool to open the hardcore missions", Text("Canvas/Popups/InfoPopup(Clone)/Description"));
        Press("Canvas/Popups/InfoPopup(Clone)/Button1");

        // The pool's missions are completed as a match completes them.
        MissionPool pool = Gm.CurrentMissionPool;
        foreach (Mission mission in pool.missions)
            mission.instantiatedMission().SetConditionTypeUpTo(Mission.EndConditionType.AllWinConditions, 10);
        Press("Canvas/MissionSelection/HardcoreButton");
        // Twenty steps let the ring show the hardcore cards.
        Player.Step(20);
        Assert.Equal(new[] { "HELMET SMASHER HC", "LOCKED", "LOCKED", "LOCKED" }, CardNames());
        Assert.Equal(1017, Gm.currentMission.id);
        // The first mission's hardcore version asks for 6 helmets where the normal one asks for 3.
        Assert.Equal("Smash 6 helmets", Find("Canvas/MissionSelection/Ring").GetComponentsInChildren<MissionItem>().Single(m => m.id == 0).descriptionText.text);

        // Completing the first hardcore mission opens the second only; the saved count of 2 covers
        // the first and second.
        pool.missions[0].hardcoreVersion.instantiatedMission().SetConditionTypeUpTo(Mission.EndConditionType.SmashHelmets, 6);
        Assert.False(Gm.IsMissionLocked(pool.missions[1].hardcoreVersion));
        Assert.True(Gm.IsMissionLocked(pool.missions[2].hardcoreVersion));
        Assert.Equal(2, Saved().missionPools[0].hardcoreMissionsUnlocked);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void AFailedMissionStartsAgainOnRetry()
    {
        OpenMenu();
        OpenClassicPool();
        Press("Canvas/MissionSelection/PlayButton");
        TapTutorial();
        SmashHelmets(2);
        EndGame();
        // The reference is kept across the retry, so the reset is checked on the same EndCondition
        // object.
        Mission.EndCondition smashed = Gm.currentMission.endConditions[0];
        Assert.Equal(2, smashed.amountComplete);
        Assert.False(Gm.currentMission.completed);
        // With 2 of 3 helmets the mission is not completed and no complete bar is shown.
        Assert.Null(GameObject.Find("HUD/SliderPanel/MissionCompleteBar"));

        Press("HUD/RetryButton");
        Assert.Equal(0, smashed.amountComplete);
        Assert.Empty(Player.Exceptions);
    }
    [Fact]
    public void StarsInOrderSkipAnEmptySlot()
    {
        GameObject star = Resources.Load<GameObject>("Level Items/Star");
        // The null middle slot is the empty one that the handler must step over.
        GameObject[] stars = { UnityEngine.Object.Instantiate(star), null, UnityEngine.Object.Instantiate(star) };
        CollectableHandler handler = new GameObject("Handler").AddComponent<CollectableHandler>();
        handler.collectables = stars;
        // After one step the first star is active and the third waits hidden, already linked to
        // the handler.
        Player.Step();
        Assert.True(stars[0].activeSelf);
        Assert.False(stars[2].activeSelf);
        Assert.Same(handler, stars[2].GetComponent<CollectableItemBehavior>().handler);

        // Collecting the first star activates the next non-null one, the third.
        handler.ObjectCollected();
        Assert.True(stars[2].activeSelf);
        Assert.Empty(Player.Exceptions);
    }
}
