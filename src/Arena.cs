using System.Collections.Generic;
using UnityEngine;
using Utils;

/// <summary>
/// A level, on the root of its prefab Levels/Level{id}: its catalogue data (name, theme, unlock,
/// the modes it is open to), where the cars spawn, and the sudden death hazards among its children
/// (ISuddenDeath), which it starts once the scene's sudden death timer has run out.
/// </summary>
public class Arena : MonoBehaviour {
    public int id;
    public string nameKey;
    public LevelTheme theme;
    public UnlockMethod unlockedBy;
    public bool allowedInKothMode;
    public bool allowedInMultiplayer;
    public LevelMirroringType mirroringType;
    public LevelCameraPosition cameraPosition;
    /// <summary>
    /// The kind of level for the CPU drivers (AIController): "Circuit", "Tower", "Outside" or empty.
    /// </summary>
    public string aiLevelType = string.Empty;

    public bool overrideSuddenDeathTime;
    public float suddenDeathTime;
    public SuddenDeathWater.WaterType suddenDeathWaterType;
    public float minWaterHeight;
    public float maxWaterHeight;

    public Transform spawnPointP1;
    public Transform spawnPointP2;
    /// <summary>
    /// Further places where cars may appear, such as the waves of King of the Hill.
    /// </summary>
    public Transform[] spawnPoints;

    private ISuddenDeath[] _suddenDeaths;
    private bool _suddenDeathActive;

    /// <summary>
    /// Read from points inside the level, so they follow it when it is mirrored.
    /// </summary>
    public Vector3 SpawnPositionP1 {
        get { return spawnPointP1.position; }
    }

    public Vector3 SpawnPositionP2 {
        get { return spawnPointP2.position; }
    }

    void Awake() {
        _suddenDeaths = GetComponentsInChildren<ISuddenDeath>(true);
    }

    /// <summary>
    /// Called every frame with the seconds left on the sudden death timer. When the timer reaches
    /// zero it starts the level's hazards, limited to the round settings' suddenDeathTypes when
    /// those name any, and returns the types it started. On every other call it returns null; a
    /// timer set back above zero arms it again.
    /// </summary>
    public List<SuddenDeathType> TryActivateSuddenDeath(float secondsLeft) {
        if (secondsLeft > 0) {
            _suddenDeathActive = false;
            return null;
        }

        if (_suddenDeathActive) {
            return null;
        }

        _suddenDeathActive = true;

        var allowedTypes = GameManager.Instance.GetCurrentRoundSettings().suddenDeathTypes;
        var activated = new List<SuddenDeathType>();

        foreach (ISuddenDeath suddenDeath in _suddenDeaths) {
            SuddenDeathType type = suddenDeath.GetSuddenDeathType();
            if (allowedTypes != null && allowedTypes.Count > 0 && !allowedTypes.Contains(type.ToString())) {
                continue;
            }

            suddenDeath.Invoke();
            activated.Add(type);
        }

        return activated;
    }

    /// <summary>
    /// Starts the hazards of one type, as told by the host in an online match.
    /// </summary>
    public void ActivateSuddenDeath(SuddenDeathType type) {
        _suddenDeathActive = true;

        foreach (ISuddenDeath suddenDeath in _suddenDeaths) {
            if (suddenDeath.GetSuddenDeathType() == type) {
                suddenDeath.Invoke();
            }
        }
    }

    /// <summary>
    /// Freezes every hazard where it is, so a round that is over stays as it ended.
    /// </summary>
    public void StopSuddenDeath() {
        foreach (ISuddenDeath suddenDeath in _suddenDeaths) {
            suddenDeath.Stop();
        }
    }

    /// <summary>
    /// Takes the hazards back; they start again only after the timer has been set above zero and
    /// has run out once more.
    /// </summary>
    public void RetractSuddenDeath(bool fast) {
        foreach (ISuddenDeath suddenDeath in _suddenDeaths) {
            suddenDeath.Retract(fast);
        }
    }

    /// <summary>
    /// The level's spawn points that no hazard covers.
    /// </summary>
    public IEnumerable<Vector3> GetFreeSpawnPositions() {
        var positions = new List<Vector3> { SpawnPositionP1, SpawnPositionP2 };
        if (spawnPoints != null) {
            foreach (Transform point in spawnPoints) {
                positions.Add(point.position);
            }
        }

        foreach (ISuddenDeath suddenDeath in _suddenDeaths) {
            positions = suddenDeath.GetFreeSpawnPositions(positions);
        }

        return positions;
    }

    /// <summary>
    /// Mirrors the level left to right by turning it half round its vertical axis; the spawn points
    /// turn with it.
    /// </summary>
    public void MirrorLevelByRotation() {
        transform.rotation = Quaternion.Euler(0, 180, 0) * transform.rotation;
    }
}
