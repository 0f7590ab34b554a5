/*
 * Drives the menu and game scenes through the test player to check the cow ball drone offered at
 * the start of a football match. Watching its rewarded ad swaps the ball's sprite for the cow
 * ball, while skipping the ad or declining the offer leaves the ball as it was. Other modes bring
 * no drone. A last test checks that a vote for a new sport is recorded and that the menu stops
 * promoting the vote afterwards.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Utils;
using Xunit;

/// <summary>The cow ball drone and its rewarded ad, the drone menu, the vote for a new sport.</summary>
public class AdsTests : MatchTest
{
    const string Drone = "HUD/Drones/DroneCowBall(Clone)";

    /// <summary>
    /// The settings are written in the menu scene, before the game scene starts, and then 30 steps
    /// pass before any test looks for the drone.
    /// </summary>
    static void PlayFootball()
    {
        Start("Menu");
        GameManager.MatchSettings s = Gm.matchSettings;
        s.demoMode = false;
        s.gameMode = GameMode.Football;
        s.level = 94;
        s.p1Car = s.p2Car = 1;
        s.p1Helmet = 940;
        s.p2Helmet = 951;
        Start("Game");
        Player.Step(30);
    }

    [Fact]
    public void TheCowBallDronesAdTurnsTheBallIntoACowAndLeavesTheMatchPaused()
    {
        PlayFootball();
        GameObject drone = GameObject.Find(Drone);
        Assert.Equal(new Vector3(0, 300, 0), drone.transform.position);

        Assert.True(Player.Click(GameObject.Find(Drone + "/UseCowBallButton")));
        Player.Step();
        Assert.Equal(new[] { "CowBall" }, Advertisement.ShownPlacements);
        Assert.True(Gm.adWatched);
        Assert.Equal("cow_ball", ScoreCounter.currentBall.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(new[] { "GameStarted" }, Events.Where(e => e == "GameStarted"));
        // The game has started, yet the time scale stays at 0, which is the paused state the test
        // name refers to.
        Assert.Equal(0f, Time.timeScale);
        // The drone leaves upwards, on real time.
        Player.Step(30);
        Assert.Equal(new Vector3(0, 600, 0), drone.transform.position);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ASkippedAdGivesNoCowBall()
    {
        PlayFootball();
        // The next ad shown reports Skipped, so adWatched must stay false.
        Advertisement.NextResult = ShowResult.Skipped;
        Assert.True(Player.Click(GameObject.Find(Drone + "/UseCowBallButton")));
        Player.Step();
        Assert.False(Gm.adWatched);
        Assert.NotEqual("cow_ball", ScoreCounter.currentBall.GetComponent<SpriteRenderer>().sprite?.name);
    }

    [Fact]
    public void DecliningTheCowBallStartsTheMatchAndTheDroneIsPutAwayAfterItLeaves()
    {
        PlayFootball();
        Assert.True(Player.Click(GameObject.Find(Drone + "/NoThanksButton")));
        Assert.Contains("GameStarted", Events);
        Assert.Null(GameObject.Find("HUD/Tutorial"));
        // Declining the offer starts the match at once; 0.6 seconds of play then lets the drone
        // leave and be removed.
        Player.Run(0.6f);
        Assert.Null(GameObject.Find(Drone));
        Assert.Empty(Advertisement.ShownPlacements);
        Assert.NotEqual("cow_ball", ScoreCounter.currentBall.GetComponent<SpriteRenderer>().sprite?.name);
    }

    [Fact]
    public void OnlyFootballBringsTheCowBallDrone()
    {
        Play(GameMode.Classic);
        Player.Step(30);
        Assert.Null(GameObject.Find(Drone));
    }

    [Fact]
    public void TheVoteIsPromotedUntilThePlayerHasVoted()
    {
        ReplayTests.OpenMenusWithTheVoteOnOffer();
        Assert.True(Player.Click(GameObject.Find("Canvas/Main/Bobblehead/Bubble/Button1")));
        Player.Step(5);
        Assert.True(Player.Click(GameObject.Find("Canvas/VoteForNewSport/BasketballButton")));
        Player.Step(5);

        Assert.NotNull(GameObject.Find("Canvas/Main"));
        Assert.Contains(Analytics.Flurry.RecordedEvents, e => e.Name == "Voted" && e.Parameters["New Sport 1"] == "Basketball");
        // After the restart, the vote must still be in the saved player data. The 40 steps give
        // the promotion bubble time to appear if it were still offered.
        Restart("Menu");
        Assert.Contains("BoxingBasketballVote", Gm.PlayerData.seenGuideItems);
        Player.Step(40);
        Assert.Null(GameObject.Find("Canvas/Main/Bobblehead/Bubble"));
        Assert.Empty(Player.Exceptions);
    }
}
