/*
 * Plays football matches on arena 94 with football helmets and checks scoring up to the match
 * length, ball relaunch, sudden-death balls, retry, the CPU's defending and the turret's aim. Goal
 * is the shared step: it waits for the launcher to enable the ball's collider, lets the ball fly,
 * moves it onto a goal, reports the contact and runs a second so the scene counts it. Counter
 * looks the ScoreCounter up anew on each use, and Events from MatchTest holds the score and state
 * sequence.
 */
using System.Linq;
using UnityEngine;
using Utils;
using Xunit;

/// <summary>Football.</summary>
public class FootballTests : MatchTest
{
    static ScoreCounter Counter { get { return Object.FindObjectOfType<ScoreCounter>(); } }

    /// <summary>As the football button sets it up: arena 94, football helmets.</summary>
    static void PlayFootball(int p2Car = 1)
    {
        // Player 2 can be given another car, such as car 3, which carries a turret.
        Play(GameMode.Football, s => { s.level = 94; s.p1Car = 1; s.p2Car = p2Car; s.p1Helmet = 940; s.p2Helmet = 951; });
    }

    /// <summary>Waits until the launcher has fired the ball and it has flown a moment, then puts it into a goal.</summary>
    static void Goal(GameObject ball, GameObject goal)
    {
        // The 900-frame bound ends the wait even if the collider never turns on.
        for (int i = 0; i < 900 && !ball.GetComponent<Collider2D>().enabled; i++)
            Player.Step();
        Player.Run(0.5f);
        ball.transform.position = goal.transform.position;
        // The contact must be reported between ball and goal; the one-second run lets the scene
        // count the goal.
        Assert.True(Player.Contact(ball, goal));
        Player.Run(1f);
    }

    [Fact]
    public void FootballMatchIsWonOnGoalsAtTheMatchLength()
    {
        PlayFootball();
        // Set after the scene has started: the first side to reach 3 goals wins.
        Gm.matchLength = 3;
        ScoreCounter sc = Counter;
        // The red goal scores for P1 and the blue goal for P2, so the sequence is 1-0, 1-1, 2-1,
        // then 3-1 and the win.
        Goal(sc.ball, sc.redGoal);
        Goal(sc.ball, sc.blueGoal);
        Goal(sc.ball, sc.redGoal);
        Goal(sc.ball, sc.redGoal);

        // Only the events after GameStarted are compared.
        Assert.Equal(new[] { "P1 1", "P2 1", "P1 2", "P1 3 wins", "RoundEnded", "GameEnded" }, Events.SkipWhile(e => e != "GameStarted").Skip(1));
        Assert.Equal(3, Gm.footballScore1);
        // blueScoreText shows P1's 3 and redScoreText P2's 1.
        Assert.Equal("3", sc.blueScoreText.text);
        Assert.Equal("1", sc.redScoreText.text);
        Assert.Equal(1, Saved().statistics.footballMatchesWon);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void HelmetsAreImmuneAndTheBallIsRelaunchedAfterAGoal()
    {
        // Car 3 carries a turret that shoots.
        PlayFootball(3);
        ScoreCounter sc = Counter;
        // In a classic match this contact scores for P2; here the helmet is immune and the round
        // must go on.
        HitHelmet(1, Car(2).Body.gameObject);
        Player.Run(2f);
        // The first bullet car 3 has fired within two seconds.
        BulletBehaviour bullet = Car(2).GetComponentsInChildren<BulletBehaviour>().First();
        Assert.True(Player.Contact(Car(1).Helmet.gameObject, bullet.gameObject));
        Player.Run(1f);
        Assert.True(Car(1).alive);
        Assert.DoesNotContain("RoundEnded", Events);

        Goal(sc.ball, sc.redGoal);
        // Straight after a goal the ball has no collider and sits under the launcher's
        // LaunchPosition.
        Assert.False(sc.ball.GetComponent<Collider2D>().enabled);
        Assert.Equal("LaunchPosition", sc.ball.transform.parent.name);
        // Within five seconds it is fired: back under the ScoreCounter's parent and moving.
        Player.Run(5f);
        Assert.Equal(sc.transform.parent, sc.ball.transform.parent);
        Assert.NotEqual(Vector2.zero, sc.ball.GetComponent<Rigidbody2D>().velocity);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void OnRetryTheBallsInFlightGoWithTheOldMatchAndTheNewMatchCountsItsGoals()
    {
        PlayFootball();
        // At 1-1 with matchLength 2 each side is one goal from winning, which brings sudden death.
        Gm.matchLength = 2;
        ScoreCounter sc = Counter;
        Goal(sc.ball, sc.redGoal);
        Goal(sc.ball, sc.blueGoal);
        // The match ball and both sudden-death balls are in flight.
        Player.Run(8f);
        // Three BallExplosion objects have colliders on: the match ball and two sudden-death
        // balls.
        Assert.Equal(3, Object.FindObjectsOfType<BallExplosion>().Count(b => b.GetComponent<Collider2D>().enabled));

        Press("HUD/RetryButton");
        // Retry leaves a single BallExplosion, the new match's ball, which is then found by the
        // name Ball.
        Assert.Single(Object.FindObjectsOfType<BallExplosion>());
        Goal(GameObject.Find("Ball"), Counter.redGoal);
        // The new match counts from zero, so one goal gives footballScore1 of 1.
        Assert.Equal(1, Gm.footballScore1);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void AShootingCarsTurretKeepsItsBarrelOnTheBall()
    {
        PlayFootball(3);
        Rigidbody2D gun = Car(2).GetComponentInChildren<TurretBehaviour>().gun;
        Player.Run(1.5f);
        for (int i = 0; i < 20; i++)
        {
            Player.Run(0.1f);
            // The direction the turret fires in (mirrored on the red car).
            Vector2 barrel = gun.transform.localScale.x * gun.transform.right;
            // Each of 20 checks, 0.1 s apart, allows up to 40 degrees between the barrel and the
            // line from the gun to the ball.
            Assert.InRange(Vector2.Angle(barrel, (Vector2)Counter.ball.transform.position - gun.position), 0f, 40f);
        }
    }

    [Fact]
    public void OneGoalFromTheEndEachTwoSuddenDeathBallsJoinTheMatchBall()
    {
        PlayFootball();
        Gm.matchLength = 2;
        ScoreCounter sc = Counter;
        Goal(sc.ball, sc.redGoal);
        Goal(sc.ball, sc.blueGoal);
        // At 1-1 with matchLength 2, two sudden-death balls are spawned beside the match ball.
        Assert.Equal(2, sc.spawnedSuddenDeathBalls.Count);

        GameObject extra = sc.spawnedSuddenDeathBalls[0];
        // A sudden-death ball in the blue goal counts like the match ball: P2 reaches 2 and wins,
        // and every sudden-death ball is destroyed (null by Unity's ==).
        Goal(extra, sc.blueGoal);
        Assert.Equal("P2 2 wins", Events.Last(e => e.StartsWith("P")));
        Assert.All(sc.spawnedSuddenDeathBalls, b => Assert.True(b == null));
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void TheCpuFallsBackTowardItsGoalWhenTheBallIsBehindIt()
    {
        // Positive throttle drives to the left; the CPU defends the red goal on the right.
        PlayFootball();
        CarBehavior cpu = Car(2);
        // The rear tyre's contact with arena 94's ground is reported first.
        Assert.True(Player.Contact(cpu.transform.Find("TyreBack").gameObject, GameObject.Find("Level94(Clone)/Ground")));
        // The ball goes 200 units right of the CPU's helmet, behind it, so the CPU must drive
        // right (-1) toward its goal.
        Counter.ball.transform.position = new Vector3(cpu.Helmet.position.x + 200f, -250f, 0f);
        Player.Step(2);
        Assert.Equal(-1f, cpu.Input);
    }

    [Fact]
    public void TheLauncherHoldsItsBallsThroughTheSuddenDeathCountdownThenShootsThemAtItsSuddenDeathForce()
    {
        PlayFootball();
        Gm.matchLength = 2;
        ScoreCounter sc = Counter;
        BallLauncher launcher = sc.ballLauncher.GetComponent<BallLauncher>();
        // A distinct force lets the speed check below tell the sudden-death force from the normal
        // one.
        launcher.CannonShootForceSuddenDeath = 400f;
        Goal(sc.ball, sc.redGoal);
        Goal(sc.ball, sc.blueGoal);

        // The countdown lasts suddenDeathDelay (4 s); the launcher passes a waypoint in it.
        Player.Run(3.5f);
        // At 3.5 s into the 4 s countdown neither the match ball nor the extra balls have
        // colliders yet.
        Assert.False(sc.ball.GetComponent<Collider2D>().enabled);
        Assert.All(sc.spawnedSuddenDeathBalls, b => Assert.False(b.GetComponent<Collider2D>().enabled));
        Player.Run(1.5f);
        Assert.True(sc.ball.GetComponent<Collider2D>().enabled);
        // After 5 s in all the ball flies at the set 400, compared to one decimal place.
        Assert.Equal(400f, sc.ball.GetComponent<Rigidbody2D>().velocity.magnitude, 1);
        Assert.Empty(Player.Exceptions);
    }
}
