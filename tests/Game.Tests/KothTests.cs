/*
 * Plays King of the Hill on arena 1 and checks how a run is scored and ended, the saved high
 * score, and sudden death's answer to a kill. A hit on player 2's helmet scores for P1 and removes
 * car 2 until a new one comes; a hit on P1's helmet ends the run. The static SuddenDeathTimerTick
 * handler is removed in finally so later tests don't collect into this list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

/// <summary>King of the Hill.</summary>
public class KothTests : MatchTest
{
    static string HudText(string path)
    {
        return GameObject.Find("HUD/" + path).GetComponent<Text>().text;
    }

    [Fact]
    public void KothRunEndsWhenPlayerOnesHelmetIsHitAndANewHighScoreIsSaved()
    {
        Play(GameMode.Koth);
        HitHelmet(2, Car(1).Body.gameObject);
        // The hit car leaves the scene's car list; eight seconds later a new player 2 car is in
        // it.
        Assert.DoesNotContain(Scene.cars, c => c.GetPlayer() == 2);
        Player.Run(8f);
        HitHelmet(2, Car(1).Body.gameObject);
        Assert.Equal("2", HudText("KothModeUI/Score"));
        // Player 1's helmet against the ground ends the run at 2.
        HitHelmet(1, GameObject.Find("Level1(Clone)/Ground"));

        Assert.Equal(new[] { "P1 1", "P1 2", "RoundEnded", "GameEnded" }, Events.SkipWhile(e => e != "GameStarted").Skip(1));
        Assert.Equal("NEW HIGH SCORE", HudText("KothModeUI/FinalScore"));
        Assert.Equal("2", HudText("SliderPanel/ScoreBar/Content"));
        Assert.Equal(1, Saved().statistics.gamesPlayed1PKot);
        Assert.Empty(Player.Exceptions);

        // The next run scores less: the high score stays.
        Restart("Menu");
        Assert.Equal(2, GameManager.Instance.GetKothHighScoreForLevel(1));
        Play(GameMode.Koth);
        HitHelmet(1, GameObject.Find("Level1(Clone)/Ground"));
        // A score of 0, below the saved 2, shows as YOUR SCORE and leaves the high score.
        Assert.Equal("YOUR SCORE 0", HudText("KothModeUI/FinalScore"));
        Assert.Equal(2, Gm.GetKothHighScoreForLevel(1));
    }

    [Fact]
    public void AKillInSuddenDeathTakesTheHazardsBackAndResetsTheTimer()
    {
        var ticks = new List<int>();
        BaseScene.SuddenDeathTimerTick += ticks.Add;
        try
        {
            Play(GameMode.Koth);
            // Twelve seconds of play reach sudden death, with asteroids under the shower's
            // transform.
            Player.Run(12f);
            Transform shower = Object.FindObjectOfType<SuddenDeathAsteroids>().transform;
            Assert.True(shower.childCount > 0);

            ticks.Clear();
            HitHelmet(2, Car(1).Body.gameObject);
            // After the kill no new asteroid comes for a second, and the first tick heard restarts
            // the count at 6.
            int asteroids = shower.childCount;
            Player.Run(1f);
            Assert.Equal(asteroids, shower.childCount);
            Assert.Equal(6, ticks.First());

            // Five seconds on, the count has reached -1 and asteroids fall again.
            Player.Run(5f);
            Assert.Contains(-1, ticks);
            Assert.True(shower.childCount > asteroids);
        }
        finally
        {
            BaseScene.SuddenDeathTimerTick -= ticks.Add;
        }
    }
}
