/*
 * Drives one player's object in the two-player online modes and ties each side's local scene to
 * the server. On the owning instance, Update reduces the horizontal axis to -1, 0 or 1 and sends
 * only changes to the other side. A remote client also registers custom spawn handlers in Start,
 * so the server's cars, level items, bullets, asteroids and syncers are built locally from
 * Resources with sync components attached. A round runs in order: RpcPrepareClientForRound stores
 * the car and helmet choices and loads the level, CmdReadyForCars raises the server-side ready
 * flags, and then the server's car spawns reach SpawnCar1 and SpawnCar2. Static events pass server
 * notices such as countdown, pause, opponent ready and sudden death to any listener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Network traffic for this behaviour goes on channel 0.
/// </summary>
[NetworkSettings(channel = 0)]
public class Multiplayer : NetworkBehaviour {
	#region Class Variables
	/// <summary>
	/// Steering direction, always -1, 0 or 1. The owner writes it in Update, and the receiving side
	/// writes it through CmdSetControls or RpcSetControls.
	/// </summary>
	public float input;
	/// <summary>
	/// Written by CmdSetReadyToPlay on the server and by RpcSetReadyToPlay on clients.
	/// </summary>
	public bool readyToPlay;
	/// <summary>
	/// Set together with readyForLevelItems by CmdReadyForCars. Start clears it first.
	/// </summary>
	public bool readyForCars;
	public bool readyForLevelItems;
	/// <summary>
	/// The owner sets this at the end of Start. The server's copy of a client's object is set by
	/// CmdClientInitialized.
	/// </summary>
	public bool isInitialized;
	/// <summary>
	/// These unlocked id lists are filled by InitializeUnlockedItems on the owner and copied to the
	/// server's instance by CmdClientInitialized.
	/// </summary>
	public int[] availableCars;
	public int[] availableHelmets;
	public int[] availableLevels;

	/// <summary>
	/// Start fetches both from the scene manager object. Car lists and level loading use the
	/// football script when multiplayerMode is Football.
	/// </summary>
	MultiplayerScene _sceneScript = null;
	MultiplayerFootballScene _footballSceneScript = null;
	// The scene of either online mode, for what both share: the map and the cars.
	BaseScene _scene = null;

	/// <summary>
	/// RpcPrepareClientForRound writes these and SpawnCar1/SpawnCar2 read them, so they must arrive
	/// before the cars spawn.
	/// </summary>
	string _car1Name;
	string _car2Name;
	int _helmet1ID;
	int _helmet2ID;
	/// <summary>
	/// Holds the sync component of each locally spawned car. Cars are added at spawn and removed in
	/// UnspawnCar.
	/// </summary>
	List<SyncTransform> playerCarSyncers = new List<SyncTransform> ();
	/// <summary>
	/// Seconds per sync frame. RegisterHelmetHit uses it to turn a leftover fraction of a frame
	/// into a delay.
	/// </summary>
	float _carSyncInterval = 0.1f;
	/// <summary>
	/// Last value sent, so Update only sends when the direction changes.
	/// </summary>
	int _oldInput = 0;
	#endregion


	#region Event Class Variables
	public delegate void CountdownTickFromServerEventHandler(int timeLeft);
	public delegate void StartSuddenDeathTimerEventHandler(int timer);
	public delegate void OpponentDisconnectedEventHandler();
	public delegate void OpponentReadyEventHandler();
	public delegate void ServerToggledPauseEventHandler(bool toggle);
	#endregion
	#region Events
	/// <summary>
	/// The events are static, so listeners subscribe without a reference to a player object. Every
	/// instance raises the same events.
	/// </summary>
	public static event CountdownTickFromServerEventHandler CountdownTickFromServer;
	public static event StartSuddenDeathTimerEventHandler StartSuddenDeathTimer;
	public static event OpponentDisconnectedEventHandler OpponentDisconnected;
	public static event OpponentReadyEventHandler OpponentReady;
	public static event ServerToggledPauseEventHandler ServerToggledPause;
	#endregion
	#region Event Methods
	/// <summary>
	/// The null check makes raising an event with no subscribers do nothing. The other raisers
	/// below follow the same pattern.
	/// </summary>
	protected void OnServerCountdownTick(int timeLeft){
		if(CountdownTickFromServer != null)
			CountdownTickFromServer (timeLeft);
	}

	void OnServerToggledPause(bool toggle){
		if(ServerToggledPause != null)
			ServerToggledPause (toggle);
	}

	void OnOpponentReady(){
		if (OpponentReady != null)
			OpponentReady ();
	}

	void OnStartSuddenDeathTimer(int timer){
		if (StartSuddenDeathTimer != null)
			StartSuddenDeathTimer (timer);
	}
	#endregion



	// Use this for initialization
	void Start () {
		// On a pure client each player object adds itself to Players. The one the client doesn't
		// own belongs to the host.
		if (!isServer) {
			if (!hasAuthority) {
				MyNetworkManager.HostPlayer = this;
			}
			MyNetworkManager.Players.Add (this);
		}
		readyForCars = false;
		// All three lookups go to the same scene manager object, found by name.
		_sceneScript = GameObject.Find (Loader.SCENE_MANAGER_NAME).GetComponent<MultiplayerScene> ();
		_footballSceneScript = GameObject.Find (Loader.SCENE_MANAGER_NAME).GetComponent<MultiplayerFootballScene> ();
		_scene = GameObject.Find (Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene> ();
		// Only the locally owned object sets up handlers and reports unlocked items.
		if (hasAuthority) {
			GameManager.Instance.multiplayerSettings.player = this;
			InitializeUnlockedItems ();
			// The host spawns objects itself, so only a remote client flips its camera and
			// registers spawn handlers. Each handler is keyed by a hash parsed from a string, and
			// the server must spawn with an id parsed from the same string.
			if (!isServer) {
				Camera.main.GetComponent<CameraFlipper> ().enabled = true;
				// Register the spawn functions and unspawn functions of cars, level objects, orientation syncing
				// objects, and level effects.
				ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("Car1"), SpawnCar1, UnspawnCar);
				ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("Car2"), SpawnCar2, UnspawnCar);
				ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("LevelObject/Mine"), SpawnLevelObject, DoNotUnspawn);
				ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("LevelObject/LooseTyreBig"), SpawnLevelObject, GenericUnspawn);
				ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("LevelObject/LooseTyreSmall"), SpawnLevelObject, GenericUnspawn);
				ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("LevelObject/Ramp"), SpawnLevelObject, GenericUnspawn);
				ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("LevelObject/Penguin"), SpawnLevelObject, GenericUnspawn);
				// The UFO is registered as an ordinary prefab, so the networking layer
				// instantiates it without a custom handler.
				GameObject ufo = (GameObject)Resources.Load ("SceneObjects/Ufo");
				ClientScene.RegisterPrefab (ufo);
				// Handlers for other level objects
				Dictionary<NetworkTag.eTag, string> genericObjects = new Dictionary<NetworkTag.eTag, string> () {
					{ NetworkTag.eTag.GirderTinyFront, "SceneObjects/GirderTinyFront"},
					{ NetworkTag.eTag.GirderSmallFront, "SceneObjects/GirderSmallFront"},
					{ NetworkTag.eTag.GirderSmallFrontHinged, "SceneObjects/GirderSmallFrontHinged"},
					{ NetworkTag.eTag.GirderMediumFront, "SceneObjects/GirderMediumFront"},
					{ NetworkTag.eTag.Windmill, "SceneObjects/Windmill"},
					{ NetworkTag.eTag.CowLeg, "SceneObjects/cow_leg_blue"},
					{ NetworkTag.eTag.CowHead, "SceneObjects/cow_head_blue"},
					{ NetworkTag.eTag.CowBody, "SceneObjects/cow_body_blue"},
					{ NetworkTag.eTag.CowLeg2, "SceneObjects/cow_leg_blue_2"},
					{ NetworkTag.eTag.CowHead2, "SceneObjects/cow_head_blue_2"},
					{ NetworkTag.eTag.CowBody2, "SceneObjects/cow_body_blue_2"},
					{ NetworkTag.eTag.IcebergSmallSnow, "SceneObjects/IcebergSmallSnow"},
					{ NetworkTag.eTag.IcebergBigSnow, "SceneObjects/IcebergBigSnow"},
					{ NetworkTag.eTag.IcebergRampRight, "SceneObjects/IcebergRampRight"},
					{ NetworkTag.eTag.IcebergRampLeft, "SceneObjects/IcebergRampLeft"},
					{ NetworkTag.eTag.IceRaftRegular, "SceneObjects/IceRaftRegular"},
					{ NetworkTag.eTag.GraveStoneSkull, "SceneObjects/GravestoneSkull"},
					{ NetworkTag.eTag.GraveStoneTall, "SceneObjects/GravestoneTall"},
					{ NetworkTag.eTag.GraveStoneStoneCross, "SceneObjects/GravestoneStoneCross"},
					{ NetworkTag.eTag.GraveStoneHeavyCross, "SceneObjects/GravestoneHeavyCross"},
					{ NetworkTag.eTag.SaucerWindow, "SceneObjects/SaucerWindow"},
					{ NetworkTag.eTag.Coconut, "SceneObjects/coconut"},
					{ NetworkTag.eTag.DinosaurEgg, "SceneObjects/DinosaurEgg"}
				};
				// The path and tag are copied into per-iteration locals, so each lambda keeps its
				// own pair. For example, the CowLeg tag loads "SceneObjects/cow_leg_blue".
				foreach(KeyValuePair<NetworkTag.eTag, string> pair in genericObjects) {
					string resourcePath = pair.Value;
					string tagName = pair.Key.ToString ();
					ClientScene.RegisterSpawnHandler(NetworkHash128.Parse(tagName), (Vector3 position, NetworkHash128 assetId) => { 
						return SpawnPrefab(position, assetId, resourcePath, false); 
					}, GenericUnspawn);
				}
				// Handler for the football
				ClientScene.RegisterSpawnHandler(NetworkHash128.Parse(NetworkTag.eTag.Football.ToString()), (Vector3 position, NetworkHash128 assetId) => {
					// The football passes true, so it gets an AdvancedSyncTransform instead of the
					// plain SyncTransform the other generic objects get.
					return SpawnPrefab(position, assetId, "SceneObjects/Football", true);
				}, GenericUnspawn);

				// Handlers for bullets
				List<string> bulletTypes = new List<string> () {
					"BlueBullet", "RedBullet", "BlueFireworkBullet", "RedFireworkBullet", "BlueLaser", "RedLaser", "snowball"
				};
				// Each bullet keeps its prefab's own asset id, but a custom spawner that swaps its
				// colour (see SpawnBullet). Bullets use DoNotUnspawn, so the networking layer
				// never destroys them.
				foreach(string bulletType in bulletTypes){
					GameObject bullet = Resources.Load<GameObject>("Car Prefab Parts/" + bulletType);
					ClientScene.RegisterPrefab(bullet, (Vector3 position, NetworkHash128 assetId) => {
						return SpawnBullet(position, assetId, "Car Prefab Parts/" + bulletType);
					}, DoNotUnspawn);
				}

				// Handlers for asteroids
				Dictionary<string, string> asteroidTypes = new Dictionary<string, string> () {
					{ SuddenDeathAsteroids.ShowerType.Asteroids.ToString(), "Sudden Death Prefabs/Asteroid"},
					{ SuddenDeathAsteroids.ShowerType.Cows.ToString(), "Sudden Death Prefabs/CowAsteroid"},
					{ SuddenDeathVolcano.ShowerType.Volcano.ToString(), "Sudden Death Prefabs/VolcanoAsteroid"}
				};
				// The asset id is "Asteroid" plus the shower name. For example, "AsteroidCows"
				// spawns "Sudden Death Prefabs/CowAsteroid".
				foreach(KeyValuePair<string, string> pair in asteroidTypes){
					string tagName = pair.Key;
					string resourcePath = pair.Value;
					ClientScene.RegisterSpawnHandler(NetworkHash128.Parse("Asteroid" + tagName), (Vector3 position, NetworkHash128 assetId) => {
						return SpawnAsteroid(position, assetId, resourcePath);
					}, GenericUnspawn);
				}

				// Handler for rotation syncers
				ClientScene.RegisterSpawnHandler (NetworkHash128.Parse ("SyncRotation"), SpawnRotationSyncer, GenericUnspawn);

				// When we get to here, we are finished loading. Pass information back to the server
				CmdClientInitialized(availableCars, availableHelmets, availableLevels);
			}
			// On the host this is set with no command, because the host's own object is already
			// the server's copy.
			isInitialized = true;
		}
	}

	/// <summary>
	/// Converts the saved unlocked sets into arrays that can go through the CmdClientInitialized
	/// command. Levels are kept only if GetLevel marks them allowedInMultiplayer.
	/// </summary>
	void InitializeUnlockedItems() {
		// CopyTo fills each array, which is sized to match its set.
		Utils.SerializableSet<int> carIds = GameManager.Instance.PlayerData.openCarIds;
		availableCars = new int[carIds.Count];
		carIds.CopyTo (availableCars);
		Utils.SerializableSet<int> helmetIds = GameManager.Instance.PlayerData.openHelmetIds;
		availableHelmets = new int[helmetIds.Count];
		helmetIds.CopyTo (availableHelmets);
		availableLevels = GameManager.Instance.PlayerData.openLevelIds.Where(
			x => GameManager.Instance.GetLevel(x).allowedInMultiplayer).ToArray();
	}

	// Update is called once per frame
	void Update (){
		// If we have local authority, perform controls tracking.
		if (hasAuthority) {
			// Any changes in the value of input means we need to tell the server of new controls
			float P1Input = CrossPlatformInputManager.GetAxis (GameUI.P1HorizontalVirtualAxisName);
			// Collapsing the analogue axis to its sign keeps small changes in a held value from
			// resending every frame. For example, 0.3 and 0.9 both give 1.
			if (P1Input < 0) {
				input = -1;
			} else if (P1Input > 0) {
				input = 1;
			} else {
				input = 0;
			}
			if (input != _oldInput) {
				// Sync variables from client to server directly (values are public and from Car Player Behaviour script)
				if (isServer) {
					// The host sends its value to clients unchanged. A client negates its value
					// first, so pressing right (1) on a client arrives at the server as -1.
					RpcSetControls ((int)input);
				} else {
					CmdSetControls (-(int)input);
				}
				_oldInput = (int)input;
			}

		}
	}

	#region Client Rpc and Cmd methods
	/// <summary>
	/// Every copy of this object receives the call, but only the owner acts. For example, car1 = 3
	/// makes _car1Name "Car3", which SpawnCar1 loads as "Cars/Car3". A retry takes precedence over
	/// the mode check. Mirroring always goes through _sceneScript's map. CmdReadyForCars comes
	/// last, after the level is loaded.
	/// </summary>
	[ClientRpc]
	public void RpcPrepareClientForRound(int levelID, bool mirrored, int car1, int car2, int helmet1, 
	                                     int helmet2, bool isRetry) {
		if (hasAuthority) {
			// Set our next loaded level and prepare for cars and stuff to be loaded
			_car1Name = "Car" + car1;
			_car2Name = "Car" + car2;
			_helmet1ID = helmet1;
			_helmet2ID = helmet2;
			GameManager.Instance.matchSettings.level = levelID;
			if (isRetry) {
				_sceneScript.Retry ();
			} else if (GameManager.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football) {
				_footballSceneScript.ClientLoadNewLevel ();
			}else {
				_sceneScript.ClientLoadNewLevel();
			}
			if (mirrored) {
				_sceneScript.mapScript.MirrorLevelByRotation ();
			}
			CmdReadyForCars ();
		}
	}

	[ClientRpc]
	public void RpcHelmetHit(int player, Vector2 position){
		// Only a remote client's own object handles the hit. The host has no delay to wait out.
		if (!isServer && hasAuthority) {
			StartCoroutine (RegisterHelmetHit (player, position));
		}
	}

	/// <summary>
	/// Delays the hit by the average time left in the cars' current sync frames. For example,
	/// networkFrameDone values of 0.4 and 0.8 give (0.6×0.1 + 0.2×0.1)/2 = 0.04 s.
	/// </summary>
	IEnumerator RegisterHelmetHit(int player, Vector2 position) {
		// Get the sum of all syncers in decimals. Then take average
		float sum = 0f;
		foreach (SyncTransform syncer in playerCarSyncers) {
			sum += (1f - syncer.networkFrameDone) * _carSyncInterval;
		}
		float average = sum / playerCarSyncers.Count;
		// Delay until we are synced. We have to wait for the car that it hit to be placed back where the
		// network places it.
		yield return new WaitForSeconds (average);
		// An empty GameObject at the hit position is passed to ClientHelmetHit as the helmet.
		GameObject tempHelmet = new GameObject ();
		tempHelmet.transform.position = position;
		_sceneScript.ClientHelmetHit (player, false, tempHelmet);
	}

	[ClientRpc]
	public void RpcTriggerMine(NetworkInstanceId netId){
		// If the mine isn't known locally by that net id, nothing happens.
		GameObject mine = ClientScene.FindLocalObject (netId);
		if (mine != null) {
			mine.GetComponent<Mine> ().Trigger ();
		}
	}

	// Basic spawner and unspawner for cars
	GameObject SpawnCar1(Vector3 position, NetworkHash128 assetId){
		// Load our cars
		// Car names come from RpcPrepareClientForRound; if the car spawns before that RPC has set
		// _car1Name, the path is "Cars/" plus null.
		GameObject car1 = (GameObject) Instantiate (Resources.Load ("Cars/" + _car1Name), position, Quaternion.identity);
		CarBehavior carScript = car1.GetComponent<CarBehavior>();
		// SpawnCar1 passes player 1 and the other value 2. SpawnCar2 passes them the other way
		// round.
		carScript.SetPlayer (1, _helmet1ID, 2);
		carScript.Multiplayer = this;
		// Identity and sync are added at runtime because the prefab from Resources is built
		// locally rather than by the networking layer.
		car1.AddComponent<NetworkIdentity> ();
		AdvancedSyncTransform sync = car1.AddComponent<AdvancedSyncTransform> ();
		// Make sure to sync the rotation for the player
		sync.playerNumber = 1;
		// Both car syncers are collected so RegisterHelmetHit can average how far each is through
		// its sync frame. UnspawnCar takes each out again.
		playerCarSyncers.Add (sync);
		// Which scene's car list gets the car depends on the mode. UnspawnCar removes it through
		// the shared BaseScene.
		if (GameManager.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football) {
			_footballSceneScript.cars.Add (carScript);
		} else {
			_sceneScript.cars.Add (carScript);
		}
		return car1;
	}

	/// <summary>
	/// Same as SpawnCar1 for player 2, except the syncer's playerNumber is left unset.
	/// </summary>
	GameObject SpawnCar2(Vector3 position, NetworkHash128 assetId){
		// Load our cars
		GameObject car2 = (GameObject) Instantiate (Resources.Load ("Cars/" + _car2Name), position, Quaternion.identity);
		CarBehavior carScript = car2.GetComponent<CarBehavior>();
		carScript.SetPlayer (2, _helmet2ID, 1);
		carScript.Multiplayer = this;
		car2.AddComponent<NetworkIdentity> ();
		AdvancedSyncTransform sync = car2.AddComponent<AdvancedSyncTransform> ();
		playerCarSyncers.Add (sync);
		if (GameManager.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football) {
			_footballSceneScript.cars.Add (carScript);
		} else {
			_sceneScript.cars.Add (carScript);
		}
		return car2;
	}

	/// <summary>
	/// Each LevelObject asset id maps to a prefab under "Level Items/". The new object gets a
	/// SyncTransform and becomes a child of the map.
	/// </summary>
	GameObject SpawnLevelObject(Vector3 position, NetworkHash128 assetId) {
		GameObject original = null;

		// Compare our assetID and check if it matches any of our level items
		if (NetworkHash128.Parse("LevelObject/Penguin").Equals(assetId)) { 
			original = (GameObject)Resources.Load ("Level Items/Penguin");
		} else if (NetworkHash128.Parse("LevelObject/Ramp").Equals(assetId)) { 
			original = (GameObject)Resources.Load ("Level Items/Ramp");
		} else if (NetworkHash128.Parse("LevelObject/LooseTyreSmall").Equals(assetId)) { 
			original = (GameObject)Resources.Load ("Level Items/LooseTyreSmall");
		} else if (NetworkHash128.Parse("LevelObject/LooseTyreBig").Equals(assetId)) { 
			original = (GameObject)Resources.Load ("Level Items/LooseTyreBig");
		} else if (NetworkHash128.Parse("LevelObject/Mine").Equals(assetId)) {
			original = (GameObject)Resources.Load ("Level Items/Mine");
		}

		// We already verify our assetIds are correct
		GameObject levelObject = Instantiate (original, position, Quaternion.identity);
		levelObject.AddComponent<NetworkIdentity> ();
		levelObject.AddComponent<SyncTransform> ();
		levelObject.transform.parent = _sceneScript.mapScript.transform;
		return levelObject;
	}

	/// <summary>
	/// Parenting is left to a coroutine, because the map may not exist yet when the server spawns
	/// this object.
	/// </summary>
	GameObject SpawnPrefab(Vector3 position, NetworkHash128 assetId, string assetPath, bool advanced) {
		GameObject original = (GameObject)Resources.Load(assetPath);
		GameObject levelObject = Instantiate (original, position, Quaternion.identity);
		StartCoroutine (SetObjectToLevelChild(levelObject));
		levelObject.AddComponent<NetworkIdentity> ();
		if (advanced) {
			levelObject.AddComponent<AdvancedSyncTransform> ();
		} else {
			levelObject.AddComponent<SyncTransform> ();
		}
		return levelObject;
	}

	IEnumerator SetObjectToLevelChild(GameObject obj) {
		// It needs one frame to potentially instantiate the _mapScript
		while (_scene.mapScript == null) {
			yield return null;
		}
		obj.transform.parent = _scene.mapScript.transform;
	}

	GameObject SpawnUfo(Vector3 position, NetworkHash128 assetId) {
		GameObject original = (GameObject)Resources.Load("SceneObjects/Ufo");
		return Instantiate (original, position, Quaternion.identity);
	}

	/// <summary>
	/// Swaps the colour in the path. For example, "Car Prefab Parts/RedLaser" becomes
	/// ".../BlueLaser" and BlueLaser becomes RedLaser. "Red" is checked first, and "snowball"
	/// contains neither, so it loads unchanged.
	/// </summary>
	GameObject SpawnBullet(Vector3 position, NetworkHash128 assetId, string assetPath) {
		// Flip bullet color
		if (assetPath.Contains ("Red")) {
			assetPath = assetPath.Replace ("Red", "Blue");
		} else if(assetPath.Contains("Blue")){
			assetPath = assetPath.Replace("Blue", "Red");
		}
		GameObject original = (GameObject)Resources.Load (assetPath);
		return Instantiate (original, position, Quaternion.identity);
	}

	GameObject SpawnAsteroid(Vector3 position, NetworkHash128 assetId, string path) {
		GameObject original = (GameObject)Resources.Load (path);
		GameObject asteroid = Instantiate (original, position, Quaternion.identity);
		asteroid.AddComponent<NetworkIdentity> ();
		asteroid.AddComponent<SyncTransform> ();
		return asteroid;
	}

	GameObject SpawnRotationSyncer(Vector3 position, NetworkHash128 assetId) {
		GameObject original = (GameObject)Resources.Load ("Level Items/SyncRotation");
		// The position passed in is ignored, and the syncer is always placed at the origin.
		GameObject syncer = Instantiate (original, Vector3.zero, Quaternion.identity);
		syncer.AddComponent<NetworkIdentity> ();
		syncer.AddComponent<SyncConstant> ();
		return syncer;
	}
		
	void GenericUnspawn(GameObject spawned) {
		Destroy (spawned);
	}

	/// <summary>
	/// Removes the car from the scene's car list and from playerCarSyncers before destroying it, so
	/// RegisterHelmetHit only averages live syncers.
	/// </summary>
	void UnspawnCar(GameObject car) {
		CarBehavior brain = car.GetComponent<CarBehavior> ();
		_scene.cars.Remove(brain);
		playerCarSyncers.Remove(car.GetComponent<AdvancedSyncTransform> ());
		Destroy (car);
	}

	/// <summary>
	/// Destroys the object after one transmit interval of its SyncTransform instead of at once.
	/// </summary>
	void DeferredUnspawn(GameObject spawned) {
		SyncTransform sync = spawned.GetComponent<SyncTransform>();
		Destroy (spawned, sync.transmitInterval);
	}

	/// <summary>
	/// Registered for mines and bullets.
	/// </summary>
	void DoNotUnspawn(GameObject spawned) {
		// It will be destroyed by something else
	}

	/// <summary>
	/// A command runs on the server's copy of this object, which then holds the client's steering
	/// value.
	/// </summary>
	[Command]
	void CmdSetControls (int input) {
		this.input = input;
	}

	[ClientRpc]
	void RpcSetControls(int input) {
		this.input = input;
	}
		
	/// <summary>
	/// Both flags are set together on the server's copy of this player.
	/// </summary>
	[Command]
	// Called after the client has finished loading. Verifies the server is waiting on everything to load
	void CmdReadyForCars() {
		readyForCars = true;
		readyForLevelItems = true;
	}

	/// <summary>
	/// The server's instance stores the client's unlocked ids and marks itself initialized.
	/// </summary>
	[Command]
	void CmdClientInitialized(int[] availableCars, int[] availableHelmets, int[] availableLevels) {
		this.availableCars = availableCars;
		this.availableHelmets = availableHelmets;
		this.availableLevels = availableLevels;
		isInitialized = true;
	}

	[ClientRpc]
	public void RpcActivateSuddenDeah(int[] suddenDeaths) {
		// Each int is cast to a SuddenDeathType and activated in array order.
		foreach (int sudden in suddenDeaths) {
			_sceneScript.mapScript.ActivateSuddenDeath ((Utils.SuddenDeathType)sudden);
		}
	}

	[Command]
	public void CmdSetReadyToPlay(bool ready) {
		readyToPlay = ready;
		// OnOpponentReady is raised only on an object the local side doesn't own, which is the
		// other player's.
		if (!hasAuthority) {
			OnOpponentReady ();
		}
	}

	[ClientRpc]
	public void RpcSetReadyToPlay(bool ready) {
		readyToPlay = ready;
		if (!hasAuthority) {
			OnOpponentReady ();
		}
	}

	[ClientRpc]
	public void RpcTogglePause (bool toggle) {
		// Only the object this side doesn't own raises the pause event.
		if (!hasAuthority) {
			OnServerToggledPause (toggle);
		}
	}


	[ClientRpc]
	public void RpcServerCountdownTick(int timeLeft) {
		// Unlike the other relays, this one runs with no authority check, so it fires on every
		// copy of the object.
		OnServerCountdownTick (timeLeft);
	}

	[ClientRpc]
	public void RpcStartSuddenDeathCountdown(int timer) {
		if (!hasAuthority) {
			OnStartSuddenDeathTimer (timer);
		}
	}

	[ClientRpc]
	public void RpcOpponentLeft (bool gameWasOver) {
		// Records why the match ended, depending on whether the game was already over, on the
		// object the local side doesn't own.
		if (!hasAuthority) {
			if (gameWasOver) {
				MyNetworkManager.disconnectionInfo.error = MultiplayerErrors.OpponentLeft;
			} else {
				MyNetworkManager.disconnectionInfo.error  = MultiplayerErrors.OpponentLeftMidGame;
			}
		}
	}

	[Command]
	public void CmdOpponentLeft (bool gameWasOver) {
		if (gameWasOver) {
			MyNetworkManager.disconnectionInfo.error = MultiplayerErrors.OpponentLeft;
		} else {
			MyNetworkManager.disconnectionInfo.error  = MultiplayerErrors.OpponentLeftMidGame;
		}
	}

	[Command]
	public void CmdOpponentToggledPause (bool paused) {
	}

	[ClientRpc]
	public void RpcFootballGoalScored (int player) {
		// The football scene hears about the goal only through the object this side doesn't own.
		if (!hasAuthority) {
			_footballSceneScript.GoalScored (player);
		}
	}
	#endregion
}
