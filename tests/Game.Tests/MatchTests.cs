/*
 * Covers the classic match and scene parts used outside it: win-limit scoring and saved
 * statistics, the random arena per mode, sudden death's water and asteroid shower, pause, retry
 * and back, CPU and second-player input, water vehicles, splash reuse, arena movers and depth
 * copies, the menu's background match, and mirroring between rounds. Most tests start through
 * MatchTest.Play and read scores from Events; the rest add components to new GameObjects and step
 * Player to check one component on its own.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Utils;
using Xunit;

/// <summary>The classic match, 1P against the CPU and 2P.</summary>
public class MatchTests : MatchTest
{
    [Fact]
    public void ClassicMatchIsDecidedByHelmetHitsUpToTheWinLimitAndSaved()
    {
        Play(GameMode.Classic);
        // Default match settings make player 2 the CPU.
        Assert.True(Car(2).AIControlled);
        Assert.Null(GameObject.Find("HUD/KothModeUI"));
        ParticleSystem stars = Object.FindObjectOfType<VictoryStars>().GetComponent<ParticleSystem>();
        Assert.False(stars.isPlaying);

        // P2 scores first, so P1's five hits that follow don't make a flawless victory.
        HitHelmet(1, Car(2).Body.gameObject);
        for (int i = 0; i < 5; i++)
            HitHelmet(2, Car(1).Body.gameObject);
        Player.Run(5f);

        // Five hits are the win limit: P1's fifth carries the win.
        Assert.Equal(new[] { "P2 1", "P1 1", "P1 2", "P1 3", "P1 4", "P1 5 wins" }, Events.Where(e => e.StartsWith("P")));
        Assert.Equal("GameEnded", Events.Last());
        Assert.True(stars.isPlaying);
        Serializer.Statistics saved = Saved().statistics;
        Assert.Equal(1, saved.gamesPlayed1PScore);
        Assert.Equal(1, saved.gamesWon1PScore);
        Assert.Equal(0, saved.flawlessVictories);
        Assert.Equal(5, saved.helmetSmashed);
        Assert.Equal(1, Saved().gameDifficulty);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void RandomArenaComesFromTheOpenOnesAllowedInTheMode()
    {
        // Arena 2 is open but not allowed in King of the Hill.
        Play(GameMode.Koth, s => Gm.PlayerData.openLevelIds.Add(2));

        // Only arena 1 is left to pick from, so it is chosen.
        Assert.Equal(1, Scene.mapScript.id);
    }

    [Fact]
    public void SuddenDeathComesWhenItsTimeRunsOutAndItsHazardsKill()
    {
        var ticks = new List<int>();
        BaseScene.SuddenDeathTimerTick += ticks.Add;
        try
        {
            Play(GameMode.Classic);
            Transform water = Object.FindObjectOfType<Water>().transform;
            float low = water.position.y;
            Player.Run(9.5f);
            // Until 9.5 s the water stays at its starting height.
            Assert.Equal(low, water.position.y);

            Player.Run(1f);
            // The ticks go from 5 down to 0, then -1 as the SUDDEN DEATH label appears and the
            // water rises.
            Assert.Equal(new[] { 5, 4, 3, 2, 1, 0, -1 }, ticks.Where(t => t <= 5));
            Assert.Equal("SUDDEN DEATH", GameObject.Find("HUD/SuddenDeathTimer").GetComponent<UnityEngine.UI.Text>().text);
            Assert.True(water.position.y > low);

            // At 30 asteroids on screen the five oldest go.
            Transform shower = Object.FindObjectOfType<SuddenDeathAsteroids>().transform;
            // After 2.1 s more, the first five children are the oldest asteroids.
            Player.Run(2.1f);
            GameObject[] oldest = Enumerable.Range(0, 5).Select(i => shower.GetChild(i).gameObject).ToArray();
            // 12.6 s later the shower has reached its cap: those five are destroyed and 25 remain.
            Player.Run(12.6f);
            Assert.All(oldest, a => Assert.True(a == null));
            Assert.Equal(25, shower.childCount);

            // Player 1's helmet in the water scores for P2 and counts one killedByWater.
            Assert.True(Player.Contact(Car(1).Helmet.gameObject, water.gameObject));
            Player.Run(1f);
            Assert.Equal("P2 1", Events.Last(e => e.StartsWith("P")));
            Assert.Equal(1, Gm.PlayerData.statistics.killedByWater);
            Assert.Empty(Player.Exceptions);
        }
        finally
        {
            BaseScene.SuddenDeathTimerTick -= ticks.Add;
        }
    }

    [Fact]
    public void PauseStopsTheMatchRetryStartsItAgainAndBackGoesToTheMenu()
    {
        Play(GameMode.Classic);
        GameObject pause = GameObject.Find("HUD/PauseButton");

        // Pause sets timeScale to 0; pressing again restores 1 and hides the PAUSED text, which
        // Find then reports as null.
        Assert.True(Player.Click(pause));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("PAUSED", GameObject.Find("HUD/PauseText").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Player.Click(pause));
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("HUD/PauseText"));

        HitHelmet(2, Car(1).Body.gameObject);
        Assert.True(Player.Click(GameObject.Find("HUD/RetryButton")));
        // One step lets the retried match start; its first hit scores 1 again, so retry resets the
        // score.
        Player.Step();
        HitHelmet(2, Car(1).Body.gameObject);
        Assert.Equal(new[] { "P1 1", "P1 1" }, Events.Where(e => e.StartsWith("P")));

        // Back leaves the Game scene with timeScale at 1 in the menu.
        Assert.True(Player.Click(GameObject.Find("HUD/BackButton")));
        Player.Step();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TheCpuSteersTowardItsOpponentAndASecondPlayerDrivesByTheAxis()
    {
        // Positive throttle drives to the left.
        Play(GameMode.Classic);
        Player.Step(2);
        // The CPU drives left (+1) toward player 1 at the start.
        Assert.Equal(1f, Car(2).Input);
        // With P1's helmet 200 units right of the CPU, its input flips to -1.
        Car(1).Helmet.position = new Vector2(Car(2).Helmet.position.x + 200f, Car(2).Helmet.position.y);
        Player.Step(2);
        Assert.Equal(-1f, Car(2).Input);

        // With the CPU off and the Game scene started again, car 2 reads HorizontalP2: +1 on the
        // axis comes out as Input -1, while car 1 stays at 0.
        Gm.matchSettings.p2AIOn = false;
        Start("Game");
        Assert.False(Car(2).AIControlled);
        Player.SetAxis("HorizontalP2", 1f);
        Player.Step();
        Assert.Equal(-1f, Car(2).Input);
        Assert.Equal(0f, Car(1).Input);
    }
    [Fact]
    public void AWaterVehicleIsCarriedWhileItsBodyIsInTheWater()
    {
        Play(GameMode.Classic);
        CarBehavior car = Car(1);
        // The flag is set on the spawned car directly.
        car.isWaterVehicle = true;
        GameObject water = Object.FindObjectOfType<Water>().gameObject;
        Assert.False(car.IsOnGround());

        // Contact and separation each take effect on the next step.
        Assert.True(Player.Contact(car.Body.gameObject, water));
        Player.Step();
        Assert.True(car.IsOnGround());
        Assert.True(Player.Separate(car.Body.gameObject, water));
        Player.Step();
        Assert.False(car.IsOnGround());
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ASplashUsedAgainTakesEachIntensityOnce()
    {
        var splash = new GameObject("Splash").AddComponent<ParticleSystemWrapper>();
        GameObject water = Resources.Load<GameObject>("Effects/SplashWater");
        // The same wrapper is set up twice with intensity 2; the rates must be the prefab's times
        // 2, not times 4.
        splash.Init(water, true, 90f, true, 0f, 2f);
        splash.Init(water, true, 90f, true, 0f, 2f);

        ParticleSystem particles = splash.GetComponentInChildren<ParticleSystem>();
        Assert.Equal(water.GetComponent<ParticleSystem>().emissionRate * 2f, particles.emissionRate);
        Assert.Equal(water.GetComponent<ParticleSystem>().startSpeed * 2f, particles.startSpeed);
    }

    [Fact]
    public void ArenaObjectsMoveAsTheirSettingsSay()
    {
        // A curve mover stays at its curves' offsets from where it started.
        var mover = new GameObject("Mover");
        mover.transform.position = new Vector3(100f, 50f, 0f);
        CurveMovement curves = mover.AddComponent<CurveMovement>();
        curves.horizontalMovement = new AnimationCurve { keys = new[] { new Keyframe { time = 0f, value = 1f } } };
        curves.verticalMovement = new AnimationCurve { keys = new[] { new Keyframe { time = 0f, value = -1f } } };
        curves.horizontalOffset = 5f;
        curves.verticalOffset = 3f;
        // Constant curves 1 and -1 scaled by offsets 5 and 3 put the mover at (100+5, 50-3).
        Player.Step(10);
        Assert.Equal(new Vector3(105f, 47f, 0f), mover.transform.position);

        // An elevator pushes its body until it goes at its speed.
        var lift = new GameObject("Lift");
        Rigidbody2D body = lift.AddComponent<Rigidbody2D>();
        Elevator elevator = lift.AddComponent<Elevator>();
        elevator.forceDirection = Vector2.up;
        elevator.ascensionForce = 60f;
        elevator.limits = new Vector2(0f, 10000f);
        Player.Run(1f);
        // A force of 60 upward speeds the body up until its vertical speed settles between 10 and
        // 11 within a second.
        Assert.InRange(body.velocity.y, 10f, 11f);

        // The darkened depth copies of an arena sprite lie below it.
        var arena = new GameObject("Arena");
        var saw = new GameObject("Saw");
        saw.transform.SetParent(arena.transform, false);
        saw.AddComponent<RotationMovement>();
        saw.AddComponent<SpriteEffect3D>().useGreenInline = false;
        var sprite = new GameObject("Sprite");
        sprite.transform.SetParent(saw.transform, false);
        sprite.AddComponent<SpriteRenderer>();
        Player.Step();
        // The copies have negative sorting orders; five of them each sit at a y one above their
        // order, so deeper copies lie lower.
        SpriteRenderer[] copies = arena.GetComponentsInChildren<SpriteRenderer>().Where(r => r.sortingOrder < 0).ToArray();
        Assert.Equal(5, copies.Length);
        Assert.All(copies, r => Assert.Equal(r.sortingOrder + 1f, r.transform.position.y));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheMenusBackgroundMatchPlaysTheArenaCarsAndHelmetsItIsGiven()
    {
        Start("Menu");
        BackgroundScene bg = Object.FindObjectOfType<BackgroundScene>();
        // Arena 2 with one helmet and one car: both sides get car 55 and player 1 wears
        // helmet4Blue.
        bg.PlayBGScene(2, GameMode.Classic, new[] { HelmetID.Helmet4 }, new[] { CarID.Car55 });
        Player.Step();

        Assert.Equal(2, bg.mapScript.id);
        Assert.Equal(new[] { 55, 55 }, bg.cars.Select(c => c.id));
        Assert.Equal("helmet4Blue", bg.cars.First(c => c.GetPlayer() == 1).Helmet.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void AnArenaThatCannotBeMirroredIsNotMirroredAfterOneThatWas()
    {
        // Arena 2 is mirrored by turning it round, half the time.
        Play(GameMode.Classic, s => s.level = 2);
        // Up to four rounds are played until the random mirroring turns the arena; InitState(7) in
        // GameTest makes the sequence repeat from run to run.
        for (int i = 0; i < 4 && !Scene.LevelMirrored; i++)
        {
            HitHelmet(2, Car(1).Body.gameObject);
            Player.Run(3f);
        }
        Assert.True(Scene.LevelMirrored);

        // Switching the next round to arena 1 must clear the mirrored flag left from arena 2.
        Gm.matchSettings.level = 1;
        HitHelmet(2, Car(1).Body.gameObject);
        Player.Run(3f);
        Assert.Equal(1, Scene.mapScript.id);
        Assert.False(Scene.LevelMirrored);
    }
}
