using Serializer;
using UnityEngine;
using Utils;

/// <summary>
/// A classic match: player 1 against the CPU (p2AIOn) or a second local player. A hit helmet wins
/// the round for the other side, a double hit is a draw, and the first side to the score limit
/// wins the game.
/// </summary>
public class ClassicScene : BaseScene {
    /// <summary>
    /// Rounds to win a game when no mission sets scoreToEndGame, as in the online match.
    /// </summary>
    public int winLimit = 5;

    private int _p1Score;
    private int _p2Score;

    public override void Retry() {
        _p1Score = 0;
        _p2Score = 0;

        base.Retry();
    }

    protected override void RestartRound() {
        base.RestartRound();

        GameManager.MatchSettings settings = _gman.matchSettings;
        LoadCar(settings.p1Car, settings.p1Helmet, 1, settings.p1AIOn, mapScript.SpawnPositionP1);
        LoadCar(settings.p2Car, settings.p2Helmet, 2, settings.p2AIOn, mapScript.SpawnPositionP2);
    }

    protected override int LoadLevel(int levelId) {
        int loadedId = base.LoadLevel(levelId);

        if (LevelMirrored && mapScript.mirroringType == LevelMirroringType.Rotation) {
            mapScript.MirrorLevelByRotation();
        }

        return loadedId;
    }

    protected override void HandleHits() {
        if (roundOver || (!_helmet1Hit && !_helmet2Hit)) {
            return;
        }

        bool demo = _gman.matchSettings.demoMode;

        if (_helmet1Hit && _helmet2Hit) {
            // A double hit is a draw: no one scores and the game cannot end on it.
            OnPlayerScored(0, _p2Score, false);
            EndRound(false);
        } else if (_helmet1Hit) {
            _p2Score++;

            if (!demo && _gman.matchSettings.p2AIOn) {
                _gman.PlayerData.statistics.AddKillToNemesis(_gman.activeP2Car);
            }
            SetMissionEndConditionUpTo(Mission.EndConditionType.LoseRounds, _p2Score);

            bool gameOver = IsGameOver();
            OnPlayerScored(2, _p2Score, gameOver);
            EndRound(gameOver);
        } else {
            _p1Score++;

            if (!demo) {
                _gman.PlayerData.statistics.HelmetSmashed++;
            }
            SetMissionEndConditionUpTo(Mission.EndConditionType.WinRounds, _p1Score);
            SetMissionEndConditionUpTo(Mission.EndConditionType.SmashHelmets, _p1Score);

            bool gameOver = IsGameOver();
            OnPlayerScored(1, _p1Score, gameOver);
            EndRound(gameOver);
        }

        mapScript.StopSuddenDeath();
    }

    /// <summary>
    /// A mission ends the game at its scoreToEndGame (none when -1) or once all its win conditions
    /// are met; any other game ends at winLimit.
    /// </summary>
    private bool IsGameOver() {
        int topScore = Mathf.Max(_p1Score, _p2Score);
        Mission mission = _gman.currentMission;

        if (mission != null && mission.active) {
            if (_roundSettings.scoreToEndGame > 0 && topScore >= _roundSettings.scoreToEndGame) {
                return true;
            }

            bool won = mission.endConditions.Length > 0;
            foreach (Mission.EndCondition condition in mission.endConditions) {
                if (condition.victoryCondition && condition.amountComplete < condition.amountRequired) {
                    won = false;
                }
            }

            return won;
        }

        return topScore >= winLimit;
    }

    /// <summary>
    /// Counts the game for the player who owns the device: single player games (won, flawless) or
    /// two player games, mission progress, and the CPU's difficulty, which follows the results of
    /// single player games.
    /// </summary>
    protected override void UpdatePlayerStatistics() {
        if (_gman.matchSettings.demoMode) {
            return;
        }

        bool p1Won = _p1Score > _p2Score;
        Statistics stats = _gman.PlayerData.statistics;
        PlayerProfile profile = _gman.PlayerData.playerProfile;
        Mission mission = _gman.currentMission;

        if (mission != null && mission.active) {
            if (profile != null) {
                profile.missionGamesPlayed++;
            }

            SetMissionEndConditionUpTo(p1Won ? Mission.EndConditionType.WinGames : Mission.EndConditionType.LoseGames, 1);
            if (p1Won && _p2Score == 0) {
                SetMissionEndConditionUpTo(Mission.EndConditionType.FlawlessVictories, 1);
            }
        } else if (_gman.matchSettings.p2AIOn) {
            if (profile != null) {
                profile.classicGamesPlayed++;
            }

            stats.GamesPlayed1PScore++;
            if (p1Won) {
                stats.GamesWon1PScore++;
                if (_p2Score == 0) {
                    stats.FlawlessVictories++;
                }
            }

            // Difficulty levels run from 1 to 10 (BaseScene.RandomCarIdByDifficulty).
            int difficulty = _gman.PlayerData.gameDifficulty + (p1Won ? 1 : -1);
            _gman.PlayerData.gameDifficulty = Mathf.Clamp(difficulty, 1, 10);
        } else {
            if (profile != null) {
                profile.twoPlayerGamesPlayed++;
            }

            stats.GamesPlayed2PScore++;
        }

        _gman.SaveGame();
    }
}
