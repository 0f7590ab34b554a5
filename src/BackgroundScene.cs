/*
 * Runs a self-playing demo match behind the menus. Start (or PlayBGScene, with caller-chosen
 * settings) puts the GameManager's match settings into demo mode for this arena, deactivates any
 * current mission, prepares the camera and a background screen, restarts the round and loads one
 * car per player. Each Update removes AI cars whose helmets were hit, in Koth mode periodically
 * spawns a car for the side with fewer cars, and eases the camera toward the height chosen by
 * MoveCamera. `_gman`, `_levelCamera`, `cars` and `mapScript` are inherited from BaseScene.
 */
using Serializer;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundScene : BaseScene {
    // Level play arena
    public int bgLevelID = 1;
    public ParticleSystem menuHelmetHitEffect;

    // Camera related
    public float cameraMoveTime = 0.3f;

    public HelmetID[] sceneHelmets;
    public CarID[] sceneCars;

    float _cameraTargetPosition;
    float _cameraStartPosition;
    float _originalCameraHeight;
    float _cameraTimer;

    /// <summary>
    /// Starting equal to the interval puts the first spawn 3 s into a Koth demo; SpawnCar can cut
    /// it to 1 s when no spawn point is free.
    /// </summary>
    float _spawnTimer = 3;
    float _spawnInterval = 3;

    float _noOpponentsLeftSpawnDelay = 1;

    public Utils.GameMode gameMode = Utils.GameMode.Koth;



    protected override void Awake() {
        base.Awake();
    }

    protected override void Start() {
        _gman = SingletonBase<GameManager>.Instance;
        _gman.matchSettings.level = bgLevelID;
        _gman.matchSettings.gameMode = gameMode;
        _gman.matchSettings.demoMode = true;

        if(_gman.currentMission != null)
        {
            _gman.currentMission.active = false;
        }

        _originalFixedDeltaTime = Utils.GlobalConstants.FixedDeltaTime;
        helmetHitEffect = menuHelmetHitEffect;
        _levelCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        // The resting camera sits one ortho half-height below the level's vertical middle, e.g.
        // level height 1000 and ortho height 300 give 500 - 300 = 200.
        _originalCameraHeight = Utils.GlobalConstants.LevelHeightInPixels / 2.0f - _levelCamera.GetComponent<CameraResizer>().TargetOrthoHeight();
        _cameraHeight = _originalCameraHeight;
        _cameraTargetPosition = _originalCameraHeight;

        _bgScreenObj = (GameObject)Instantiate(Resources.Load("Scene/BgScreen"), Vector3.zero, Quaternion.identity);
        _bgScreenScript = _bgScreenObj.transform.FindChild("BgScreenCamera").GetComponent<BgScreen>();

        RestartRound();

        int helmetP1 = Random.Range(0, sceneHelmets.Length);
        int carP1 = Random.Range(0, sceneCars.Length);

        int helmetP2 = Random.Range(0, sceneHelmets.Length);
        int carP2 = Random.Range(0, sceneCars.Length);

        // Each side gets a random car from `sceneCars` at its map spawn point; -1 sits in the
        // argument slot that PlayBGScene fills with a HelmetID.
        LoadCar((int)sceneCars[carP1], -1, 1, true, mapScript.SpawnPositionP1);
        LoadCar((int)sceneCars[carP2], -1, 2, true, mapScript.SpawnPositionP2);
    }

    public void MoveCamera(bool up) {
        if (up) {
            // Raising mirrors the resting height above the middle; with the numbers above the
            // target is 500 + 300 = 800.
            _cameraTargetPosition = Utils.GlobalConstants.LevelHeightInPixels / 2.0f + _levelCamera.GetComponent<CameraResizer>().TargetOrthoHeight();
        }
        else {
            _cameraTargetPosition = _originalCameraHeight;
        }

        _cameraStartPosition = _levelCamera.transform.position.y;
        _cameraTimer = 0.0f;
    }

    protected override void Update() {
        // hit helmets and bodies are specified per frame
        HandleHits();
        // Clearing right after HandleHits means each recorded hit is acted on once, in the Update
        // that follows it.
        _helmet1Hit = false;
        _helmet2Hit = false;
        _aiHelmetsHit.Clear();

        if (_gman.matchSettings.gameMode == Utils.GameMode.Koth)
        {
            // The timer only runs in Koth, so no extra cars are spawned here in other modes.
            _spawnTimer -= Time.deltaTime;
        }

        if (_spawnTimer <= 0)
        {
            // The reset comes before SpawnCar so that SpawnCar's 1 s retry, set when no position
            // is free, overrides it.
            _spawnTimer = _spawnInterval;

            int player1Cars = 0;
            int player2Cars = 0;
            foreach (CarBehavior c in cars)
            {
                if (c.GetPlayer() == 2)
                {
                    player2Cars++;
                }
                else if (c.GetPlayer() == 1)
                {
                    player1Cars++;
                }
            }

            // Spawning balances the sides: with 2 player-1 cars and 1 player-2 car, player 2 gets
            // the new car; ties go to player 1.
            if (player1Cars > player2Cars)
            {
                SpawnCar(2);
            }
            else
            {
                SpawnCar(1);
            }
        }

        // The move is linear over `cameraMoveTime`. Because `_cameraTimer` starts at 0, the first
        // 0.3 s after load also interpolate, from `_cameraStartPosition`'s default of 0 to the
        // resting height.
        if (_cameraTimer < cameraMoveTime) {
            _cameraTimer += Time.deltaTime;
            if (_cameraTimer >= cameraMoveTime) {
                _levelCamera.transform.position = new Vector3(_levelCamera.transform.position.x,
                    _cameraTargetPosition,
                    _levelCamera.transform.position.z);

                _cameraHeight = _cameraTargetPosition;
            }
            else {
                // Example: start 200, target 800, timer 0.15 of 0.3 gives 200 + 0.5 * 600 = 500.
                float newY = _cameraStartPosition + _cameraTimer / cameraMoveTime * (_cameraTargetPosition - _cameraStartPosition);
                _levelCamera.transform.position = new Vector3(_levelCamera.transform.position.x,
                    newY,
                    _levelCamera.transform.position.z);

                _cameraHeight = newY;
            }
        }
    }

    protected override void HandleHits()
    {
        if (_aiHelmetsHit.Count > 0)
        {
            foreach (GameObject h in _aiHelmetsHit)
            {
                // A hit helmet's parent object is treated as its car and removed after a 1.0 s
                // delay.
                GameObject car = h.transform.parent.gameObject;

                RemoveCar(car, 1.0f);
            }
        }
    }

    override public void Retry() {
        // Only the round is restarted; unlike Start, no cars are loaded here.
        RestartRound();
    }

	public void LoadBGCars()
	{
		int helmet = Random.Range(0, sceneHelmets.Length);
		int car = Random.Range(0, sceneCars.Length);
		// Both players get the same randomly chosen car.
		LoadCar((int)sceneCars[car], -1, 1, true, mapScript.SpawnPositionP1);
		LoadCar((int)sceneCars[car], -1, 2, true, mapScript.SpawnPositionP2);

	}

	public void LoadRandomCars()
	{
		LoadCar(0, -1, 1, true, mapScript.SpawnPositionP1);
		LoadCar(0, -1, 2, true, mapScript.SpawnPositionP2);
	}

	/// <summary>
	/// Repeats Start's setup with the caller's arena, mode and pools. `helmets` and `cars` must
	/// each hold at least one entry, since index 0 is read even when an array is empty.
	/// </summary>
	public void PlayBGScene(int arenaID, Utils.GameMode gameMode, HelmetID[] helmets, CarID[] cars)
	{
		_gman = SingletonBase<GameManager>.Instance;
		_gman.matchSettings.level = arenaID;
		_gman.matchSettings.gameMode = gameMode;
		_gman.matchSettings.demoMode = true;

		if (_gman.currentMission != null)
		{
			_gman.currentMission.active = false;
		}

		_originalFixedDeltaTime = Utils.GlobalConstants.FixedDeltaTime;
		helmetHitEffect = menuHelmetHitEffect;
		_levelCamera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		_originalCameraHeight = Utils.GlobalConstants.LevelHeightInPixels / 2.0f - _levelCamera.GetComponent<CameraResizer>().TargetOrthoHeight();
		_cameraHeight = _originalCameraHeight;
		_cameraTargetPosition = _originalCameraHeight;

		_bgScreenObj = (GameObject)Instantiate(Resources.Load("Scene/BgScreen"), Vector3.zero, Quaternion.identity);
		_bgScreenScript = _bgScreenObj.transform.FindChild("BgScreenCamera").GetComponent<BgScreen>();

		RestartRound();



		int helmet = Random.Range(0, helmets.Length);
		int car = Random.Range(0, cars.Length);


		// Both players share one random car and one random helmet.
		LoadCar((int)cars[car], (int)helmets[helmet], 1, true, mapScript.SpawnPositionP1);
		LoadCar((int)cars[car], (int)helmets[helmet], 2, true, mapScript.SpawnPositionP2);
	}

	void SpawnCar(int player)
	{
		List<Vector3> positions = new List<Vector3>();

		// The mask selects physics layer 9 only.
		int mask = 1 << 9;

		foreach (Vector3 p in mapScript.GetFreeSpawnPositions())
		{
			// A spawn point is usable only if no layer-9 collider lies within 50 units of it.
			if (Physics2D.OverlapCircleAll(p, 50f, mask).Length == 0)
			{
				positions.Add(p);
			}
		}

		if(positions.Count == 0)
		{
			// With no usable point, another attempt comes 1 s later instead of after the full
			// interval.
			_spawnTimer = 1.0f;
			return;
		}

		int randomPosition = Random.Range(0, positions.Count);


		// Any player other than 1 or 2 loads nothing; both sides load car id 0.
		if (player == 1)
		{
			LoadCar(0, -1, 1, true, positions[randomPosition]);
		}
		else if (player == 2)
		{
			LoadCar(0, -1, 2, true, positions[randomPosition]);
		}
	}
}
