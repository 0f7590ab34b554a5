/*
 * Places at most one random hazard (a mine, a big or small loose tyre, a ramp or a penguin) as a
 * child of the spawner when a level starts, with odds chosen by spawnerType. Prefabs are loaded
 * from Resources in Awake, and Start decides whether random objects are on. In multiplayer only
 * the server rolls, after every client player reports readyForLevelItems, and the spawned object
 * is then given network components and spawned to clients.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ItemSpawner : MonoBehaviour
{
    public enum SpawnerType
    {
        Default,
        Epic,
        Rare,
        Mines,
        MinesAndSmallTyres,
        Penguin,
        RarePenguin,
        Ramp,
    }

    /// <summary>
    /// Picks which row of odds InitValues loads; it is read once, when spawning runs.
    /// </summary>
    public SpawnerType spawnerType;

    /// <summary>
    /// Probability that a roll spawns anything. The other five fields split that outcome and are
    /// compared cumulatively in RunSpawner.
    /// </summary>
    private float _chanceToSpawnSomething;
    private float _chanceToSpawnMines;
    private float _chanceToSpawnBigTyres;
    private float _chanceToSpawnSmallTyres;
    private float _chanceToSpawnRamp;
    private float _chanceToSpawnPenguins;

    private GameObject minePrefab;
    private GameObject bigTyrePrefab;
    private GameObject smallTyrePrefab;
    private GameObject rampPrefab;
    private GameObject penguinPrefab;

    void Awake()
    {
        minePrefab = Resources.Load<GameObject>("Level Items/Mine");
        bigTyrePrefab = Resources.Load<GameObject>("Level Items/LooseTyreBig");
        smallTyrePrefab = Resources.Load<GameObject>("Level Items/LooseTyreSmall");
        rampPrefab = Resources.Load<GameObject>("Level Items/Ramp");
        penguinPrefab = Resources.Load<GameObject>("Level Items/Penguin");
    }

    void Start()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so spawning stays off until the
        // preference is stored as 1.
        int randomObjectsEnabled = PlayerPrefs.GetInt("RandomObjectsEnabled");
        if (randomObjectsEnabled == 1)
        {
            // In development builds the GameManager flag randomItemsDisabledInDebug can switch
            // spawning off; release builds ignore it.
            if (!Debug.isDebugBuild || !SingletonBase<GameManager>.Instance.randomItemsDisabledInDebug)
            {
                if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer)
                {
                    StartCoroutine(HandleMultiplyerSpawning());
                }
                else
                {
                    InitValues();
                    RunSpawner();
                }
            }
        }
    }

    IEnumerator HandleMultiplyerSpawning()
    {
        // Clients do nothing here. The server alone rolls and spawns, and clients receive the
        // result through NetworkServer.Spawn.
        if (NetworkServer.active)
        {
            InitValues();

            // Polls once per frame until no client player is left not ready.
            while (MyNetworkManager.ClientPlayers.Where(x => x.readyForLevelItems == false).Any())
            {
                yield return null;
            }

            // wait until all have loaded and then go
            MyNetworkManager.ClientPlayers.ForEach(x => x.readyForLevelItems = false);

            // The flags are cleared before spawning, so any later wait on them starts again from
            // not-ready.
            RunSpawner();
        }
    }

    private void RunSpawner()
    {
        // Two rolls: the first decides whether anything spawns, the second picks the item by
        // walking cumulative thresholds. With Default odds the second roll gives a mine up to 0.6,
        // a big tyre up to 0.8 and a small tyre up to 1.0, so a mine has an overall probability of
        // 0.5 × 0.6 = 0.3.
        float randomValue = UnityEngine.Random.Range(0f, 1f);
        if (randomValue <= _chanceToSpawnSomething)
        {
            randomValue = UnityEngine.Random.Range(0f, 1f);
            // If a type's odds summed below 1, a roll above the total would spawn nothing. Every
            // type in InitValues sums to exactly 1, and Random.Range(0f, 1f) can return 1, which
            // the <= still matches.
            if (randomValue <= _chanceToSpawnMines)
            {
                SpawnObject(minePrefab);
            }
            else if (randomValue <= _chanceToSpawnBigTyres + _chanceToSpawnMines)
            {
                SpawnObject(bigTyrePrefab);
            }
            else if (randomValue <= _chanceToSpawnSmallTyres + _chanceToSpawnMines + _chanceToSpawnBigTyres)
            {
                SpawnObject(smallTyrePrefab);
            }
            else if (randomValue <= _chanceToSpawnRamp + _chanceToSpawnMines + _chanceToSpawnBigTyres + _chanceToSpawnSmallTyres)
            {
                SpawnObject(rampPrefab);
            }
            else if (randomValue <= _chanceToSpawnPenguins + _chanceToSpawnRamp + _chanceToSpawnMines + _chanceToSpawnBigTyres + _chanceToSpawnSmallTyres)
            {
                SpawnObject(penguinPrefab);
            }
        }
    }

    private void SpawnObject(GameObject prefab)
    {
        GameObject spawnedObject = Instantiate(prefab, transform.position, Quaternion.identity);
        // Parented to the spawner so it sits and moves within the spawner's hierarchy.
        spawnedObject.transform.parent = transform;

        if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer)
        {
            spawnedObject.AddComponent<SyncTransform>();
            spawnedObject.AddComponent<NetworkIdentity>();

            // The live instance is registered as a spawnable prefab under a hash parsed from the
            // level-item name, then spawned to all clients.
            ClientScene.RegisterPrefab(spawnedObject, NetworkHash128.Parse("LevelObject/" + prefab.name));
            NetworkServer.Spawn(spawnedObject);
        }
    }

    private void InitValues()
    {
        // Every SpawnerType member has a case, and each case sets all six fields. Epic spawns
        // anything only 7.5% of the time, against 50% for Default.
        switch (spawnerType)
        {
            case SpawnerType.Default:
                _chanceToSpawnSomething = 0.5f;
                _chanceToSpawnMines = 0.6f;
                _chanceToSpawnBigTyres = 0.2f;
                _chanceToSpawnSmallTyres = 0.2f;
                _chanceToSpawnRamp = 0f;
                _chanceToSpawnPenguins = 0f;
                break;
            case SpawnerType.Mines:
                _chanceToSpawnSomething = 0.5f;
                _chanceToSpawnMines = 1f;
                _chanceToSpawnBigTyres = 0f;
                _chanceToSpawnSmallTyres = 0f;
                _chanceToSpawnRamp = 0f;
                _chanceToSpawnPenguins = 0f;
                break;
            case SpawnerType.MinesAndSmallTyres:
                _chanceToSpawnSomething = 0.3f;
                _chanceToSpawnMines = 0.6f;
                _chanceToSpawnBigTyres = 0f;
                _chanceToSpawnSmallTyres = 0.4f;
                _chanceToSpawnRamp = 0f;
                _chanceToSpawnPenguins = 0f;
                break;
            case SpawnerType.Ramp:
                _chanceToSpawnSomething = 0.5f;
                _chanceToSpawnMines = 0.3f;
                _chanceToSpawnBigTyres = 0.0f;
                _chanceToSpawnSmallTyres = 0.0f;
                _chanceToSpawnRamp = 0.7f;
                _chanceToSpawnPenguins = 0f;
                break;
            case SpawnerType.Rare:
                _chanceToSpawnSomething = 0.2f;
                _chanceToSpawnMines = 0.6f;
                _chanceToSpawnBigTyres = 0.2f;
                _chanceToSpawnSmallTyres = 0.2f;
                _chanceToSpawnRamp = 0f;
                _chanceToSpawnPenguins = 0f;
                break;
            case SpawnerType.Epic:
                _chanceToSpawnSomething = 0.075f;
                _chanceToSpawnMines = 0.6f;
                _chanceToSpawnBigTyres = 0.2f;
                _chanceToSpawnSmallTyres = 0.2f;
                _chanceToSpawnRamp = 0f;
                _chanceToSpawnPenguins = 0f;
                break;
            case SpawnerType.Penguin:
                _chanceToSpawnSomething = 0.5f;
                _chanceToSpawnMines = 0.25f;
                _chanceToSpawnBigTyres = 0.0f;
                _chanceToSpawnSmallTyres = 0.0f;
                _chanceToSpawnRamp = 0f;
                _chanceToSpawnPenguins = 0.75f;
                break;
            case SpawnerType.RarePenguin:
                _chanceToSpawnSomething = 0.2f;
                _chanceToSpawnMines = 0.25f;
                _chanceToSpawnBigTyres = 0.0f;
                _chanceToSpawnSmallTyres = 0.0f;
                _chanceToSpawnRamp = 0f;
                _chanceToSpawnPenguins = 0.75f;
                break;
        }

        int helmetSmashed = 0;

        if (SingletonBase<GameManager>.Instance.PlayerData != null)
        {
            helmetSmashed = SingletonBase<GameManager>.Instance.PlayerData.statistics.HelmetSmashed;
        }

        float chanceIncrease = 1.0f - (0.05f * helmetSmashed);
        if (chanceIncrease < 0f)
        {
            chanceIncrease = 0f;
        }
    }
}
