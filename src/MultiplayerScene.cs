/*
 * Runs the networked helmet-hit match. The server picks levels from all players' available levels,
 * spawns networked map objects and both cars, and keeps score up to winLimit. Clients receive
 * pause toggles, countdown ticks, helmet hits and sudden-death events from the server. On the
 * first round, the server pauses, shows a "you" marker and counts down from about four seconds
 * before unpausing everyone. A packet-rate monitor on each client pauses play when no packets
 * arrive for about half a second.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using UnityEngine.Networking;
using Object = UnityEngine.Object;

public partial class MultiplayerScene : BaseScene
{
    public int winLimit = 5;

    /// <summary>
    /// Round wins per player, raised in HandleHits.
    /// </summary>
    private int p1Score;
    private int p2Score;

    private bool isHost;
    private bool isRetry;

    private int _loadedLevel;
    /// <summary>
    /// Union of every player's available levels, set on the server once players initialize.
    /// </summary>
    private int[] availableLevels;

    private GameObject _thisIsYouIndicator;

    private int currentTestLevel;

    public delegate void CountdownEventHandler(int secondsLeft);

    public static event CountdownEventHandler CountdownTick;

    public bool WaitForPlayers { get; set; }

    #region Load Level

    /// <summary>
    /// True only until the first countdown finishes, so later rounds start without one.
    /// </summary>
    private bool _showCountdown = true;

    protected override void Start()
    {
        GameManager.Instance.matchSettings.demoMode = false;
        // isHost is captured once here, while other methods check NetworkServer.active directly.
        isHost = NetworkServer.active;
        _thisIsYouIndicator = Object.Instantiate(Resources.Load<GameObject>("SceneObjects/ThisIsYou"), Vector3.zero, Quaternion.identity);
        if (!isHost) {
            // Clients get the marker mirrored horizontally, as their background is also flipped in
            // LoadLevelBackground.
            _thisIsYouIndicator.transform.localScale = new Vector3(-1, 1, 1);
        }
        _thisIsYouIndicator.SetActive(false);

        if (isHost)
        {
            GameManager.Instance.matchSettings.level = 0;
        }

        Initialize();
        if (isHost)
        {
            StartCoroutine(WaitForClientsAndRestartRound());
        }
        StartCoroutine(TrackPacketRate());
    }

    public override void Retry()
    {
        StartCoroutine(WaitForPlayersAndRetry());
    }

    public void ClientLoadNewLevel()
    {
        RestartRound();
    }

    #endregion

    /// <summary>
    /// Marks the local player's car. On the server that is player 1 and on a client player 2. The
    /// marker is placed 25 units above the helmet with the localized "you" text.
    /// </summary>
    private void ShowPlayerIndicator()
    {
        CarBehavior playerCar = null;
        for (int i = 0; i < cars.Count; i++)
        {
            if (NetworkServer.active && cars[i].GetPlayer() == 1)
            {
                playerCar = cars[i];
                break;
            }
            if (!NetworkServer.active && cars[i].GetPlayer() == 2)
            {
                playerCar = cars[i];
                break;
            }
        }
        if (playerCar != null)
        {
            _thisIsYouIndicator.SetActive(true);
            _thisIsYouIndicator.transform.position = playerCar.Helmet.transform.position + new Vector3(0, 25, 0);
            _thisIsYouIndicator.GetComponent<MeshRenderer>().sortingLayerName = "ForeGround";
            _thisIsYouIndicator.GetComponent<TextMesh>().text = SingletonBase<LocalizationManager>.Instance.GetString("you") + "\n" + "▼";
        }
    }

    private IEnumerator WaitForClientsAndRestartRound()
    {
        yield return MyNetworkManager.WaitForPlayersToInitialize();
        // Merges levels from all players without duplicates, keeping first-seen order. For
        // example, {1,2,3} and {2,4} give {1,2,3,4}.
        availableLevels = MyNetworkManager.Players.SelectMany(x => x.availableLevels).Distinct().ToArray();
        RestartRound();
        // SpawnCars yields at least once before acting, so this Pause runs before its countdown or
        // Unpause.
        Pause();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Only clients follow server countdown ticks. Both sides follow pause toggles. OnDisable
        // undoes the same pairing.
        if (!NetworkServer.active)
        {
            Multiplayer.CountdownTickFromServer += CountdownTickFromServer;
        }

        Multiplayer.ServerToggledPause += ServerToggledPause;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (!NetworkServer.active)
        {
            Multiplayer.CountdownTickFromServer -= CountdownTickFromServer;
        }
        Multiplayer.ServerToggledPause -= ServerToggledPause;
    }

    private void OnApplicationPause(bool paused)
    {
        // When a client app goes to the background, it tells the host through a command.
        if (paused && !NetworkServer.active)
        {
            _gman.multiplayerSettings.player.CmdOpponentToggledPause(true);
            Debug.Log("OnApplicationPause");
        }
    }

    protected override void Update()
    {
        // Skips per-frame logic until round settings exist.
        if (_roundSettings == null) return;
        base.Update();
    }

    /// <summary>
    /// Client-side watchdog that runs for the scene's lifetime. Every 0.1 unscaled seconds it reads
    /// the transport's received-packet rate. Zero-rate polls add up, and once they pass 0.5 s the
    /// game is paused unless the round is over. When packets return, it unpauses only if the game
    /// was not already paused before the loss.
    /// </summary>
    IEnumerator TrackPacketRate()
    {
        var hostID = _gman.multiplayerSettings.hostID;
        // The server watches its connection at index 1 and a client watches its first client
        // connection.
        var connectionID = NetworkServer.active ? NetworkServer.connections[1].connectionId : NetworkClient.allClients[0].connection.connectionId;
        float pollRate = 0.1f;
        float pauseAfterIfNoPackets = 0.5f;// secs
        float timeSinceLastReceived = 0;
        bool gameWasAlreadyPaused = false;
        bool pausedDueToPacketLoss = false;

        while (true)
        {
            if (NetworkClient.active)
            {
                byte error;
                var receiveRate = NetworkTransport.GetPacketReceivedRate(hostID, connectionID, out error);
                if (receiveRate == 0)
                {
                    timeSinceLastReceived += pollRate;
                } else
                {
                    if (pausedDueToPacketLoss && !gameWasAlreadyPaused)
                    {
                        Unpause();
                    }
                    pausedDueToPacketLoss = false;
                    timeSinceLastReceived = 0;
                }

                if (!pausedDueToPacketLoss && timeSinceLastReceived > pauseAfterIfNoPackets && !roundOver)
                {
                    // Records whether something else had paused the game, so recovery does not
                    // unpause it.
                    gameWasAlreadyPaused = _paused;
                    pausedDueToPacketLoss = true;
                    if (!gameWasAlreadyPaused)
                    {
                        Pause();
                    }
                }
            }
            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(pollRate));
        }
    }

    /// <summary>
    /// Only the host picks disasters. Spikes and Water are sent to every non-null client as ints.
    /// It always returns null.
    /// </summary>
    protected override List<Utils.SuddenDeathType> HandleSuddenDeath()
    {
        IEnumerable<Utils.SuddenDeathType> disasters = null;
        if (isHost)
        {
            disasters = base.HandleSuddenDeath();
        }

        if (disasters != null && disasters.Count() > 0)
        {
            var disasterInts = disasters.Where(x => x == Utils.SuddenDeathType.Spikes || x == Utils.SuddenDeathType.Water).Cast<int>().ToArray();
            foreach (var player in MyNetworkManager.ClientPlayers)
            {
                if (player != null)
                {
                    player.RpcActivateSuddenDeah(disasterInts);
                }
            }
        }
        return null;
    }

    protected override void RestartRound()
    {
        base.RestartRound();
        if (isHost)
        {
            StartCoroutine(SpawnCars());
        }
    }

    private CarBehavior initializeCar(int carID, int helmetID, int playerNumber, Vector3 spawnPosition){
        var car = LoadCar(carID, helmetID, playerNumber, false, spawnPosition, MyNetworkManager.Players[playerNumber - 1]);
        var carObj = car.gameObject;
        var identity = carObj.AddComponent<NetworkIdentity>();
        identity.localPlayerAuthority = true;
        var ast = carObj.AddComponent<AdvancedSyncTransform>();
        ClientScene.RegisterPrefab(carObj, NetworkHash128.Parse("Car" + playerNumber));
        ast.playerNumber = playerNumber;
        return car;
    }

    /// <summary>
    /// Returns the merged list, which stays null until WaitForClientsAndRestartRound has filled it.
    /// </summary>
    protected override int[] GetAvailableLevels() {
        return availableLevels;
    }

    /// <summary>
    /// Server-only coroutine. Gives each player a random car from its car pool and a random helmet
    /// from its helmets, then sends every client the map, cars, helmets and retry flag. It waits
    /// until all clients set readyForCars, then spawns the cars. The first round is paused behind a
    /// countdown, and later rounds unpause at once.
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
            var carID = GetRandomCarFromPool(player.availableCars);
            var helmetID = player.availableHelmets[Random.Range(0, player.availableHelmets.Count())];
            Vector3 spawnPosition;
            if (playerNumber == 1) {
                spawnPosition = mapScript.SpawnPositionP1;
            } else {
                spawnPosition = mapScript.SpawnPositionP2;
            }

            var car = initializeCar(carID, helmetID, playerNumber, spawnPosition);
            cars.Add(car);
            helmets.Add(helmetID);
        }
        MyNetworkManager.ClientPlayers.ForEach(x =>
        {
            x.RpcPrepareClientForRound(mapScript.id, false, cars[0].id, cars[1].id, helmets[0], helmets[1],
                isRetry);
        });
        // The retry flag is only sent once, then reset for the next round.
        isRetry = false;
        while (!clientsReadyForCars)
        {
            yield return null;
            clientsReadyForCars = !MyNetworkManager.ClientPlayers.Where(x => x.readyForCars == false).Any();
        }
        MyNetworkManager.Players.ForEach(x => x.readyForCars = false);
        cars.ForEach(x => NetworkServer.Spawn(x.gameObject));
        if (_showCountdown)
        {
            Pause();
            ShowPlayerIndicator();
            _gman.multiplayerSettings.player.RpcTogglePause(true);
            // Starting at 3.99, the countdown shows 3, 2, 1 and 0, each for about one second.
            StartCoroutine(CountdownToUnpause(3.99f));
        } else
        {
            _gman.multiplayerSettings.player.RpcTogglePause(false);
            Unpause();
        }
    }

    /// <summary>
    /// Counts down in unscaled time so it runs while the game is paused. The server sends an RPC
    /// each time the whole-second value changes and unpauses at 0. The local tick event fires every
    /// frame. Frames of one second or longer do not advance the count, so a stall cannot skip
    /// numbers. A final -1 marks the end.
    /// </summary>
    IEnumerator CountdownToUnpause(float n)
    {
        var previousTimeLeft = -1;
        while (n > 0)
        {
            var timeLeft = (int)Mathf.Floor(n);
            if (previousTimeLeft != timeLeft && NetworkServer.active)
            {
                _gman.multiplayerSettings.player.RpcServerCountdownTick(timeLeft);
                previousTimeLeft = timeLeft;
                if (timeLeft == 0)
                {
                    Unpause();
                    _thisIsYouIndicator.SetActive(false);
                    _gman.multiplayerSettings.player.RpcTogglePause(false);
                }
            }
            OnCountdownTick(timeLeft);
            yield return null;
            if (Time.unscaledDeltaTime < 1)
            {
                n -= Time.unscaledDeltaTime;
            }
        }
        _gman.multiplayerSettings.player.RpcServerCountdownTick(-1);
        OnCountdownTick(-1);
        _showCountdown = false;
    }

    protected void OnCountdownTick(int secondsLeft)
    {
        if (CountdownTick != null)
        {
            CountdownTick(secondsLeft);
        }
    }

    void CountdownTickFromServer(int timeLeft)
    {
        OnCountdownTick(timeLeft);
    }

    void ServerToggledPause(bool toggle)
    {
        // Pause toggles that arrive after a round has ended are ignored.
        if (roundOver) return;
        if (toggle)
        {
            ShowPlayerIndicator();
            Pause();
        } else
        {
            _thisIsYouIndicator.SetActive(false);
            Unpause();
        }
    }

    /// <summary>
    /// Every child with a NetworkTag is networked. The server adds a SyncTransform keeping the
    /// original z rotation, an identity and a prefab registration under the tag, then spawns it.
    /// Clients destroy their local copies.
    /// </summary>
    protected override int LoadLevel(int levelId)
    {
        base.LoadLevel(levelId);

        var children = mapScript.GetComponentsInChildren<Transform>();
        foreach (var child in children)
        {
            var netTag = child.GetComponent<NetworkTag>();
            if (netTag != null)
            {
                if (NetworkServer.active)
                {
                    var sync = child.gameObject.AddComponent<SyncTransform>();
                    sync.originalRotation = child.transform.rotation.eulerAngles.z;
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
        }
        return levelId;
    }

    public override void HelmetHit(int player, bool ai, GameObject helmet)
    {
        // Only the host scores a hit. It then tells every player through an RPC with the helmet
        // position.
        if (isHost)
        {
            base.HelmetHit(player, ai, helmet);
            MyNetworkManager.Players.ForEach(x => x.RpcHelmetHit(player, helmet.transform.position));
        }
    }

    /// <summary>
    /// Client entry point that runs the base hit handling directly, skipping the host check in
    /// HelmetHit.
    /// </summary>
    public void ClientHelmetHit(int player, bool ai, GameObject helmet) {
        base.HelmetHit(player, ai, helmet);
    }

    protected override void CleanUpCars() {
        // Only the host destroys cars over the network. Every side clears its list.
        if (isHost) {
            foreach (var car in cars) {
                NetworkServer.Destroy(car.gameObject);
            }
        }
        cars.Clear();
    }

    protected override void HandleHits() {
        if (!_helmet1Hit && !_helmet2Hit) return;

        var gameEnding = false;
        // When both helmets are hit, it is reported as player 0 with player 2's unchanged score.
        // This ends the round but never the game.
        if (_helmet1Hit && _helmet2Hit) {
            OnPlayerScored(0, p2Score, gameEnding);
        } else if (_helmet1Hit) {
            p2Score++;
            // Scores rise by one from zero, so equality with winLimit ends the game. For example,
            // the fifth win with winLimit 5 ends it.
            gameEnding = p2Score == winLimit;
            OnPlayerScored(2, p2Score, gameEnding);
        } else if (_helmet2Hit) {
            p1Score++;
            gameEnding = p1Score == winLimit;
            OnPlayerScored(1, p1Score, gameEnding);
        }

        EndRound(gameEnding);
        mapScript.StopSuddenDeath();
    }

    protected override ArenaBackground LoadLevelBackground(Arena arena) {
        var bg = base.LoadLevelBackground(arena);
        // Clients get a flipped background, matching the mirrored marker from Start.
        if (!NetworkServer.active) {
            bg = MultiplayerUtilities.FlipBackground(bg);
        }
        return bg;
    }
}
