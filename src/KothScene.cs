using System.Collections;
using System.Collections.Generic;
using Serializer;
using UnityEngine;
using Utils;

/// <summary>
/// King of the Hill: player 1 holds out against waves of CPU cars. Every CPU helmet smashed scores
/// a point, and the game ends when player 1's helmet is hit. The high score per level is kept by
/// KothModeUI when the game ends.
/// </summary>
public class KothScene : BaseScene {
    private int _score;
    private int _enemiesSpawned;
    private float _spawnTimer;

    protected override void RestartRound() {
        base.RestartRound();

        _score = 0;
        _enemiesSpawned = 0;
        _spawnTimer = SpawnInterval();

        GameManager.MatchSettings settings = _gman.matchSettings;
        LoadCar(settings.p1Car, settings.p1Helmet, 1, settings.p1AIOn, mapScript.SpawnPositionP1);

        // The first CPU car takes the match settings, which a mission has already filled from its
        // pools for this round.
        if (_roundSettings.createInitialPlayers > 1) {
            LoadCar(settings.p2Car, settings.p2Helmet, 2, true, mapScript.SpawnPositionP2);
            AdvanceMissionPool();
        }
        for (int i = 2; i < _roundSettings.createInitialPlayers; i++) {
            SpawnEnemy();
        }
    }

    protected override int LoadLevel(int levelId) {
        int loadedId = base.LoadLevel(levelId);

        if (LevelMirrored && mapScript.mirroringType == LevelMirroringType.Rotation) {
            mapScript.MirrorLevelByRotation();
        }

        return loadedId;
    }

    /// <summary>
    /// Sends a new CPU car every spawn interval; spawnEnemies limits how many (-1: no limit).
    /// </summary>
    protected override void Update() {
        base.Update();

        if (roundOver) {
            return;
        }
        if (_roundSettings.spawnEnemies >= 0 && _enemiesSpawned >= _roundSettings.spawnEnemies) {
            return;
        }

        _spawnTimer -= Time.deltaTime;
        if (_spawnTimer <= 0) {
            _spawnTimer = SpawnInterval();
            if (SpawnEnemy()) {
                _enemiesSpawned++;
            }
        }
    }

    protected override void HandleHits() {
        if (roundOver) {
            return;
        }

        foreach (GameObject helmet in _aiHelmetsHit) {
            // The helmet is a direct child of its car.
            CarBehavior car = helmet.transform.parent.GetComponent<CarBehavior>();
            if (car.GetPlayer() == 1) {
                continue;
            }

            EnemyKilled(car);
        }

        if (_helmet1Hit) {
            EndRound(true);
            mapScript.StopSuddenDeath();
        }
    }

    private void EnemyKilled(CarBehavior car) {
        // A collect mission scores only the items collected (BaseScene.ItemCollected).
        if (!_roundSettings.winByCollectingItems) {
            _score++;
            OnPlayerScored(1, _score, false);
        }

        if (!_gman.matchSettings.demoMode) {
            _gman.PlayerData.statistics.HelmetSmashed++;
        }
        SetMissionEndConditionUpTo(Mission.EndConditionType.SmashHelmets, _score);
        SetMissionEndConditionUpTo(Mission.EndConditionType.KothScore, _score);

        Mission mission = _gman.currentMission;
        if (mission != null && mission.active && mission.specificCarToKill > 0 && car.id == mission.specificCarToKill) {
            mission.IncreaseConditionTypeBy(Mission.EndConditionType.KillSpecificEnemy, 1);
        }

        if (_roundSettings.deadNPCDisappears) {
            RemoveCar(car.gameObject, 1.0f);
        }

        // A kill during sudden death takes the hazards back and sets the timer to
        // suddenDeathResetTime, from where it counts down to the next sudden death.
        if (_suddenDeathTimer <= 0 && _roundSettings.suddenDeathRetracts) {
            mapScript.RetractSuddenDeath(_roundSettings.fastRetractEnabled);

            if (_roundSettings.suddenDeathResets) {
                _suddenDeathTimer = _roundSettings.suddenDeathResetTime;
                OnSuddenDeathTimerTick((int)_suddenDeathTimer);
            }
        }
    }

    /// <summary>
    /// Spawns a CPU car at a random free spawn point; with none free it tries again in a second.
    /// </summary>
    private bool SpawnEnemy() {
        var positions = new List<Vector3>();
        int carsMask = 1 << LayerMask.NameToLayer("Cars");

        foreach (Vector3 position in mapScript.GetFreeSpawnPositions()) {
            if (Physics2D.OverlapCircleAll(position, 50f, carsMask).Length == 0) {
                positions.Add(position);
            }
        }

        if (positions.Count == 0) {
            _spawnTimer = 1.0f;
            return false;
        }

        int carId;
        int helmetId;
        NextEnemy(out carId, out helmetId);
        LoadCar(carId, helmetId, 2, true, positions[Random.Range(0, positions.Count)]);

        return true;
    }

    /// <summary>
    /// The next CPU car and helmet: from the mission's player 2 pools (the alternative car pool
    /// while a boss calls for it; in order when the mission asks), else from the match settings.
    /// </summary>
    private void NextEnemy(out int carId, out int helmetId) {
        carId = _gman.matchSettings.p2Car;
        helmetId = _gman.matchSettings.p2Helmet;

        Mission mission = _gman.currentMission;
        if (mission == null || !mission.active) {
            return;
        }

        ArrayList carPool = mission.carPoolP2;
        if (mission.useAlternativeCarPool && mission.alternativeCarPoolP2 != null && mission.alternativeCarPoolP2.Count > 0) {
            carPool = mission.alternativeCarPoolP2;
        }

        if (carPool != null && carPool.Count > 0) {
            carId = (int)carPool[PoolIndex(mission, carPool.Count)];
        }
        if (mission.helmetPoolP2 != null && mission.helmetPoolP2.Count > 0) {
            helmetId = (int)mission.helmetPoolP2[PoolIndex(mission, mission.helmetPoolP2.Count)];
        }

        AdvanceMissionPool();
    }

    private int PoolIndex(Mission mission, int poolSize) {
        if (mission.summonP2CarsAndHelmetsInOrder) {
            return mission.p2PoolIndex % poolSize;
        }

        return Random.Range(0, poolSize);
    }

    private void AdvanceMissionPool() {
        Mission mission = _gman.currentMission;
        if (mission != null && mission.active && mission.summonP2CarsAndHelmetsInOrder) {
            mission.p2PoolIndex++;
        }
    }

    private float SpawnInterval() {
        Mission mission = _gman.currentMission;
        if (mission != null && mission.active && mission.useCustomSpawnInterval) {
            return mission.customSpawnInterval;
        }

        return _roundSettings.spawnInterval;
    }

    /// <summary>
    /// Counts the game and keeps the running average score.
    /// </summary>
    protected override void UpdatePlayerStatistics() {
        if (_gman.matchSettings.demoMode) {
            return;
        }

        Statistics stats = _gman.PlayerData.statistics;
        stats.GamesPlayed1PKot++;
        stats.KotAverageScore += (_score - stats.KotAverageScore) / stats.GamesPlayed1PKot;

        if (_gman.PlayerData.playerProfile != null) {
            _gman.PlayerData.playerProfile.kothGamesPlayed++;
        }

        _gman.SaveGame();
    }
}
