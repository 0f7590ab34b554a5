using System.Collections;
using Serializer;
using UnityEngine;
using UnityEngine.Advertisements;
using Utils;

/// <summary>
/// A football match: player 1 (blue) against the CPU or a second local player (red), one
/// continuous round. The arena's ScoreCounter reports goals; a scoring ball explodes and goes back
/// into the launcher, and the first side to GameManager.matchLength goals wins. Helmets are immune
/// here (HelmetBehavior), so a car that falls out of the arena is taken off and respawned instead.
/// </summary>
public class FootballScene : BaseScene {
    private const float GoalExplosionDelay = 0.3f;
    private const float BallHideDelay = 0.2f;

    protected Coroutine _explodeWithDelayRoutine;
    protected Coroutine _hideBallWithDelayRoutine;

    protected bool _p1Goal;
    protected bool _p2Goal;

    private float _killZoneHeight;

    protected override void Awake() {
        base.Awake();

        // The height below which a helmet elsewhere would die (HelmetBehavior).
        _killZoneHeight = -GlobalConstants.LevelHeightInPixels / 2f + GlobalConstants.DefaultMinWaterLevel;
    }

    /// <summary>
    /// Also takes off and respawns every car that has fallen out of the arena.
    /// </summary>
    protected override void Update() {
        base.Update();

        for (int i = cars.Count - 1; i >= 0; i--) {
            if (cars[i].Body.position.y < _killZoneHeight) {
                CarOutOfBounds(cars[i].transform);
            }
        }
    }

    public override void Retry() {
        StopGoalRoutines();

        base.Retry();
    }

    /// <summary>
    /// Runs at the start of each match only: goals do not restart the round.
    /// </summary>
    protected override void RestartRound() {
        RestartRoundWithoutSpawning();
        HandleFootballSoundReset();

        GameManager.MatchSettings settings = _gman.matchSettings;
        LoadCar(settings.p1Car, settings.p1Helmet, 1, settings.p1AIOn, mapScript.SpawnPositionP1);
        LoadCar(settings.p2Car, settings.p2Helmet, 2, settings.p2AIOn, mapScript.SpawnPositionP2);

        if (!settings.demoMode) {
            _gman.PlayerData.statistics.footballGamesStarted++;
            _gman.SaveGame();
        }
    }

    /// <summary>
    /// Loads the arena for a new match without placing the cars (online, the host places them).
    /// </summary>
    protected void RestartRoundWithoutSpawning() {
        _p1Goal = false;
        _p2Goal = false;

        base.RestartRound();
    }

    /// <summary>
    /// Cuts the cheers and blasts still sounding from the last match.
    /// </summary>
    protected void HandleFootballSoundReset() {
        AudioManager.Instance.fx.Stop();
    }

    protected void PlayGoalSoundEffects() {
        AudioManager.Instance.PlayRandomFXOneShot(new[] { "crowd_cheer", "crowd_cheer2", "crowd_cheer3" });
    }

    /// <summary>
    /// Counts a goal for the player, shows it on the scoreboard and blows up the ball that scored a
    /// moment later. The score is announced on the next Update (HandleHits).
    /// </summary>
    public virtual void GoalScored(int player) {
        if (player == 1) {
            _gman.footballScore1++;
            _p1Goal = true;
        } else if (player == 2) {
            _gman.footballScore2++;
            _p2Goal = true;
        }

        _scoreCounter.ScoreForPlayer(player);
        _explodeWithDelayRoutine = StartCoroutine(ExplodeBallWithDelay(GoalExplosionDelay));
        PlayGoalSoundEffects();
    }

    protected IEnumerator ExplodeBallWithDelay(float delay) {
        GameObject ball = _scoreCounter.ScoredBall;

        yield return new WaitForSeconds(delay);

        // An online client knows of goals only by message and has no ball of its own to blow up.
        if (ball != null) {
            ball.GetComponent<BallExplosion>().Explode(_scoreCounter.goalExplosionForce);
            _hideBallWithDelayRoutine = StartCoroutine(HideBallWithDelay(ball, BallHideDelay));
        }
    }

    private IEnumerator HideBallWithDelay(GameObject ball, float delay) {
        yield return new WaitForSeconds(delay);

        _scoreCounter.ReturnBall(ball);
    }

    private void StopGoalRoutines() {
        if (_explodeWithDelayRoutine != null) {
            StopCoroutine(_explodeWithDelayRoutine);
        }
        if (_hideBallWithDelayRoutine != null) {
            StopCoroutine(_hideBallWithDelayRoutine);
        }
    }

    protected override void HandleHits() {
        if (_p1Goal) {
            _p1Goal = false;
            AnnounceGoal(1, _gman.footballScore1);
        } else if (_p2Goal) {
            _p2Goal = false;
            AnnounceGoal(2, _gman.footballScore2);
        }
    }

    private void AnnounceGoal(int player, int score) {
        bool gameEnding = score >= _gman.matchLength;
        OnPlayerScored(player, score, gameEnding);

        if (gameEnding) {
            EndRound(true);
        }

        if (!_gman.matchSettings.demoMode) {
            IncreaseMissionEndCondition(player == 1 ? Mission.EndConditionType.FootballGoals : Mission.EndConditionType.FootballOpponentGoals, 1);
        }
    }

    /// <summary>
    /// Takes the car off and puts the same car back at its side's spawn point as soon as nothing
    /// stands there.
    /// </summary>
    public virtual void CarOutOfBounds(Transform car) {
        CarBehavior carBehavior = car.GetComponent<CarBehavior>();

        StartCoroutine(RespawnCar(carBehavior.id, carBehavior.GetPlayer(), carBehavior.AIControlled));
        RemoveCar(car.gameObject, 0.0f);
    }

    private IEnumerator RespawnCar(int carId, int player, bool ai) {
        int checkLayers = 1 << LayerMask.NameToLayer("Cars") |
                          1 << LayerMask.NameToLayer("Helmets") |
                          1 << LayerMask.NameToLayer("FloatingVehicle") |
                          1 << LayerMask.NameToLayer("Football");

        Vector3 spawnPoint = player == 1 ? mapScript.SpawnPositionP1 : mapScript.SpawnPositionP2;
        int helmet = player == 1 ? _gman.matchSettings.p1Helmet : _gman.matchSettings.p2Helmet;

        while (Physics2D.OverlapCircleAll(spawnPoint, 30.0f, checkLayers).Length > 0) {
            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.3f));
        }

        if (!roundOver) {
            LoadCar(carId, helmet, player, ai, spawnPoint);
        }
    }

    protected override void EndGame() {
        base.EndGame();

        _scoreCounter.ClearSuddenDeathBalls();
        ShowInterstitial();
    }

    /// <summary>
    /// Shows the ad network's default (interstitial) ad after a match.
    /// </summary>
    protected virtual void ShowInterstitial() {
        if (Advertisement.IsReady()) {
            Advertisement.Show();
        }
    }

    /// <summary>
    /// Counts offline matches: won against the CPU, or played by two, and the sports challenge.
    /// </summary>
    protected override void UpdatePlayerStatistics() {
        if (_gman.matchSettings.gameMode != GameMode.Football || _gman.matchSettings.demoMode) {
            return;
        }

        bool p1Won = _gman.footballScore1 > _gman.footballScore2;
        Statistics stats = _gman.PlayerData.statistics;

        if (_gman.matchSettings.p2AIOn) {
            if (p1Won) {
                stats.footballMatchesWon++;
                _gman.AchievementManager.SetAchievementValue(AchievementManager.AchievementType.WinSoccerGames, stats.footballMatchesWon);
            }
        } else {
            stats.football2PMatchesPlayed++;
        }

        IncreaseMissionEndCondition(p1Won ? Mission.EndConditionType.FootballWinMatches : Mission.EndConditionType.FootballLostMatches, 1);

        _gman.SaveGame();
    }
}
