/*
 * Runs the networked football match. The server loads the map and spawns the ball and both cars,
 * and clients mirror the map's red and blue sprites and the background. After restarting a round,
 * the server builds one car per player and sends each client the map, car and helmet ids. It waits
 * until every client reports readyForCars, then spawns the cars and unpauses. Goals are counted on
 * the server and relayed to clients, which update their own score, ball explosion and sounds.
 * Retries and out-of-bounds respawns also go through the server.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

public partial class MultiplayerFootballScene : FootballScene
{
    public bool WaitForPlayers { get; set; }

    /// <summary>
    /// Only the server drives the first round. Clients wait for the server's RPCs.
    /// </summary>
    protected override void Start()
    {
        GameManager.Instance.matchSettings.demoMode = false;
        Initialize();
        if (NetworkServer.active)
        {
            StartCoroutine(WaitForClientsAndRestartRound());
        }
    }

    /// <summary>
    /// RestartRound starts SpawnCars, which yields at least once while waiting for clients. So the
    /// Pause below always runs before SpawnCars' Unpause.
    /// </summary>
    private IEnumerator WaitForClientsAndRestartRound()
    {
        yield return MyNetworkManager.WaitForPlayersToInitialize();
        RestartRound();

        Pause();
    }

    /// <summary>
    /// Stops any pending ball explosion or hide so it cannot fire into the retried round.
    /// </summary>
    public override void Retry() {
        if (_explodeWithDelayRoutine != null) {
            StopCoroutine(_explodeWithDelayRoutine);
        }
        if (_hideBallWithDelayRoutine != null) {
            StopCoroutine(_hideBallWithDelayRoutine);
        }
        StartCoroutine(WaitForPlayersAndRetry());
    }

    public void ClientLoadNewLevel() {
        RestartRound();
    }

    /// <summary>
    /// Server-only coroutine. Builds a car for each connected player at that player's spawn point
    /// and tells every client what to prepare. It spawns the cars over the network only once all
    /// clients are ready.
    /// </summary>
    private IEnumerator SpawnCars()
    {
        var clientsReadyForCars = false;

        var players = MyNetworkManager.Players;
        var cars = new List<CarBehavior>();
        var helmets = new List<int>();
        for (var i = 0; i < players.Count; i++)
        {
            var player = players[i];
            var playerNumber = i + 1;
            var carID = 0;
            // Random.Range with ints excludes the upper bound, so the helmet id falls in 940 to
            // 965.
            var helmetID = Random.Range(940, 966);
            Vector3 spawnPosition;
            if (playerNumber == 1)
            {
                spawnPosition = mapScript.SpawnPositionP1;
            }
            else
            {
                spawnPosition = mapScript.SpawnPositionP2;
            }

            var car = initializeCar(carID, helmetID, playerNumber, spawnPosition);
            cars.Add(car);
            helmets.Add(helmetID);
        }
        MyNetworkManager.ClientPlayers.ForEach(x =>
        {
            // Sends only the first two cars and helmets, so it needs at least two entries in
            // Players.
            x.RpcPrepareClientForRound(mapScript.id, false, cars[0].id, cars[1].id, helmets[0], helmets[1], false);
        });

        while (!clientsReadyForCars)
        {
            yield return null;
            // Polls once per frame until no client player still has readyForCars false.
            clientsReadyForCars = !MyNetworkManager.ClientPlayers.Where(x => x.readyForCars == false).Any();
        }
        // Clears the flags so the next round waits for fresh confirmations.
        MyNetworkManager.Players.ForEach(x => x.readyForCars = false);
        cars.ForEach(x => NetworkServer.Spawn(x.gameObject));

        Unpause();
    }

    /// <summary>
    /// Loads the car for the matching network player, then makes it network-spawnable. It adds an
    /// identity with local player authority and a transform sync that knows its player number. It
    /// registers the object as a prefab under an asset id parsed from "Car1" or "Car2".
    /// </summary>
    private CarBehavior initializeCar(int carID, int helmetID, int playerNumber, Vector3 spawnPosition)
    {
        var car = LoadCar(carID, helmetID, playerNumber, false, spawnPosition, MyNetworkManager.Players[playerNumber - 1]);
        var carObj = car.gameObject;
        var identity = carObj.AddComponent<NetworkIdentity>();
        identity.localPlayerAuthority = true;
        var ast = carObj.AddComponent<AdvancedSyncTransform>();
        ClientScene.RegisterPrefab(carObj, NetworkHash128.Parse("Car" + playerNumber));
        ast.playerNumber = playerNumber;
        return car;
    }

    public override void CarOutOfBounds(Transform car)
    {
        if (NetworkServer.active)
        {
            // StartCoroutine runs TryToSpawn up to its first yield immediately, so it reads the
            // player number before RemoveCar destroys the car.
            StartCoroutine(TryToSpawn(car));
            RemoveCar(car.gameObject, 0.0f);
        }
    }

    /// <summary>
    /// Destroys the car at once through NetworkServer so clients drop it too. It also removes it
    /// from the tracked list and raises the removal callback.
    /// </summary>
    protected override void RemoveCar(GameObject car, float delay)
    {
        var script = car.GetComponent<CarBehavior>();
        cars.Remove(script);
        OnCarRemoved(script);
        NetworkServer.Destroy(car);
    }

    protected override int LoadLevel(int levelId)
    {
        base.LoadLevel(levelId);

        // GetComponentsInChildren also returns the map root itself.
        var children = mapScript.GetComponentsInChildren<Transform>();
        foreach (var child in children)
        {
            var netTag = child.GetComponent<NetworkTag>();
            // Only objects tagged "Football" are networked. The server turns each into a spawned
            // network object registered under its tag. Clients destroy their local copy so only
            // the server-spawned one remains.
            if (netTag != null && netTag.Tag == "Football")
            {
                if (NetworkServer.active)
                {
                    var ast = child.gameObject.AddComponent<AdvancedSyncTransform>();
                    ast.originalRotation = child.transform.rotation.eulerAngles.z;
                    child.gameObject.AddComponent<NetworkIdentity>();
                    var prefabName = netTag.Tag;
                    ClientScene.RegisterPrefab(child.gameObject, NetworkHash128.Parse(prefabName));
                    NetworkServer.Spawn(child.gameObject);
                }
                else
                {
                    Destroy(child.gameObject);
                }
            }

            // Clients swap red and blue sprites and mirror them horizontally. For example, a
            // sprite named "goal_blue" is replaced by "goal_red" from AssetManager. If no such
            // sprite exists, the original is kept unflipped.
            if (!NetworkServer.active) {
                var sr = child.GetComponent<SpriteRenderer>();
                if (sr != null) {
                    var flipSpriteName = string.Empty;
                    Sprite flipSprite = null;
                    if (sr.sprite.name.Contains("blue")) {
                        flipSpriteName = sr.sprite.name.Replace("blue", "red");
                        flipSprite = SingletonBase<AssetManager>.Instance.GetSprite(flipSpriteName);
                    } else if (sr.sprite.name.Contains("red")) {
                        flipSpriteName = sr.sprite.name.Replace("red", "blue");
                        flipSprite = SingletonBase<AssetManager>.Instance.GetSprite(flipSpriteName);
                    }
                    if (flipSprite != null) {
                        sr.sprite = flipSprite;
                        sr.flipX = !sr.flipX;
                    }
                }
            }
        }
        return levelId;
    }

    protected override void RestartRound() {
        // Resets the round without the base spawning. On the server, cars come from SpawnCars
        // instead.
        RestartRoundWithoutSpawning();
        HandleFootballSoundReset();
        if (NetworkServer.active) {
            StartCoroutine(SpawnCars());
        }
    }

    /// <summary>
    /// Handles at most one goal per call, checking player 1 first. A game ends when that player's
    /// score reaches matchLength.
    /// </summary>
    protected override void HandleHits() {
        if (_p1Goal) {
            var gameEnding = false;
            if (SingletonBase<GameManager>.Instance.footballScore1 >= SingletonBase<GameManager>.Instance.matchLength) {
                gameEnding = true;
                EndGame();
            }
            OnPlayerScored(1, SingletonBase<GameManager>.Instance.footballScore1, gameEnding);
            _p1Goal = false;
        } else if (_p2Goal) {
            var gameEnding = false;
            if (SingletonBase<GameManager>.Instance.footballScore2 >= SingletonBase<GameManager>.Instance.matchLength) {
                gameEnding = true;
                EndGame();
            }
            OnPlayerScored(2, SingletonBase<GameManager>.Instance.footballScore2, gameEnding);
            _p2Goal = false;
        }
    }

    /// <summary>
    /// Server coroutine that respawns a player's car once its spawn point is clear. Every 0.3
    /// unscaled seconds it checks a 30-unit circle around the spawn for cars, helmets, floating
    /// vehicles or the football. It creates the car from the match settings' car and helmet for
    /// that player once nothing is there.
    /// </summary>
    IEnumerator TryToSpawn(Transform car)
    {
        var checkLayer = (1 << LayerMask.NameToLayer("Cars") |
                                 1 << LayerMask.NameToLayer("Helmets") |
                                 1 << LayerMask.NameToLayer("FloatingVehicle") |
                                 1 << LayerMask.NameToLayer("Football"));

        var car1 = _gman.matchSettings.p1Car;
        var car2 = _gman.matchSettings.p2Car;
        var helmet1 = _gman.matchSettings.p1Helmet;
        var helmet2 = _gman.matchSettings.p2Helmet;
        var player = car.GetComponent<CarBehavior>().GetPlayer();
        Vector3 spawnPoint;
        if (player == 1)
        {
            spawnPoint = mapScript.SpawnPositionP1;
        }
        else
        {
            spawnPoint = mapScript.SpawnPositionP2;
        }
                var foundSpawn = false;
                while (!foundSpawn) {
                    var overlapping = Physics2D.OverlapCircleAll(spawnPoint, 30.0f, checkLayer);

                    if (overlapping.Length == 0) {
                        foundSpawn = true;

                        CarBehavior newCar;
                        if (player == 1)
                        {
                            newCar = initializeCar(car1, helmet1, 1, spawnPoint);
                        }
                        else
                        {
                            newCar = initializeCar(car2, helmet2, 2, spawnPoint);
                        }
                        NetworkServer.Spawn(newCar.gameObject);
                    } else {
                        yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(0.3f));
                    }
                }
        yield break;
    }

    protected override ArenaBackground LoadLevelBackground(Arena arena) {
        var bg = base.LoadLevelBackground(arena);
        // Clients get a flipped background, consistent with the mirrored sprites in LoadLevel.
        if (!NetworkServer.active) {
            bg = MultiplayerUtilities.FlipBackground(bg);
        }
        return bg;
    }

    public override void GoalScored(int player) {
        // A client that is not also the server applies the goal locally. It updates the score and
        // the goal flag that HandleHits reads, updates the counter, explodes the ball after 0.3 s
        // and plays the goal sounds.
        if (!NetworkServer.active && NetworkClient.active) {
            if (player == 1) {
                _gman.footballScore1++;
            } else if (player == 2) {
                _gman.footballScore2++;
            }


            if (player == 1) {
                _p1Goal = true;
            } else if (player == 2) {
                _p2Goal = true;
            }
            _scoreCounter.ScoreForPlayer(player);
            _explodeWithDelayRoutine = StartCoroutine(ExplodeBallWithDelay(0.3f));
            PlayGoalSoundEffects();
        } else {
            // On the server, the goal is sent to clients by RPC before the base scene handles it.
            _gman.multiplayerSettings.player.RpcFootballGoalScored(player);
            base.GoalScored(player);
        }
    }

    /// <summary>
    /// Overridden with an empty body, so the base scene's interstitial step does nothing in this
    /// mode.
    /// </summary>
    protected override void ShowInterstitial()
    {
    }
}
